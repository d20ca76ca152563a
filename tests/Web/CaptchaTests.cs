/*
 * Tests that a verification code issued into a fresh in-process session serves a single check and
 * matches regardless of case.
 */
using System.IO;
using System.Web;
using System.Web.SessionState;
using WebBuss.Handlers;
using Xunit;

namespace Backend.Tests.Web
{
    public class CaptchaTests
    {
        [Fact]
        public void Captcha_ServesOneCheckAndIgnoresCase()
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // Validation gets no session, so it relies on this context being current; the finally
            // block clears it again.
            HttpContext.Current = context;
            try
            {
                var code = VerificationCode.NewCode(context.Session);
                Assert.False(VerificationCode.Validation("0000"));
                // The failed check above used up the code, so the correct code is now refused too.
                Assert.False(VerificationCode.Validation(code));
                code = VerificationCode.NewCode(context.Session);
                // A new code passes even in lower case.
                Assert.True(VerificationCode.Validation(code.ToLowerInvariant()));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
