/*
 * Holds an operator's token code, session id and operator id with two flags; CurrentTokenState is
 * set true on construction and WorkState starts false.
 */
namespace AlvaTo
{
    public class ServiceTokenModel
    {
        public ServiceTokenModel()
        {
            CurrentTokenState = true;
        }
        

        public virtual string OperaterTokenCode { get; set; }

        public virtual bool CurrentTokenState { get; set; }

        public virtual string SessionId { get; set; }

        public virtual string OperId { get; set; }

        public virtual bool WorkState { get; set; }          
    }
}
