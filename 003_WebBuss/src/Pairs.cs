using System;

namespace WebBuss
{
    /// <summary>
    /// A flag and its message sent back as JSON (EVMETORAuthorize: the sign-in was lost).
    /// </summary>
    public class bf<T1, T2> : Tuple<T1, T2>
    {
        public bf(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }

    /// <summary>
    /// Two values sent back as JSON (Wholesale print: the title and the table).
    /// </summary>
    public class m<T1, T2> : Tuple<T1, T2>
    {
        public m(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
