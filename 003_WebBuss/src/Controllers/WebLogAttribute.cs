namespace WebBuss.Controllers
{
    /// <summary>
    /// The operation-log attribute under the name AccountController uses ([Controllers.WebLog(...)]).
    /// </summary>
    public class WebLogAttribute : WebBuss.WebLogAttribute
    {
        public WebLogAttribute(string module, EnumOption option, string description = "")
            : base(module, option, description)
        {
        }
    }
}
