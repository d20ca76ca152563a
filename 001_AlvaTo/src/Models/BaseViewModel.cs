using System;
using AlvaTo.Utils;

namespace AlvaTo.Models
{
    /// <summary>
    /// 视图模型基类
    /// </summary>
    [Serializable]
    public class BaseViewModel
    {
    

    }
}
