/*
 * Carries a success flag that starts true, a message and a data payload; ToString serializes it
 * through Utility.ToJson, and CacheKeys is left out of the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using AlvaTo.Utils;

namespace AlvaTo.Models
{
    [Serializable]
    public class WebResponseModel
    {
        bool _sucess =true;

        public bool Success
        {
            get { return _sucess; }
            set { _sucess = value; }
        }

        public string Message { get; set; }

        public object Data { get; set; }

        public override string ToString()
        {
            return Utility.ToJson(this);
        }

        /// <summary>
        /// 需要清理的服务器缓存
        /// </summary>
        [JsonIgnore]
        public IList<string> CacheKeys { get; set; }
    }
}
