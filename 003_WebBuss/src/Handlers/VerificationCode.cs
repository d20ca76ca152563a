using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;

namespace WebBuss.Handlers
{
    /// <summary>
    /// 登录验证码：draws a new code into an image, keeps the code in the session, and compares the
    /// code the user typed with it (ignoring case). A code serves one check only.
    /// </summary>
    public static class VerificationCode
    {
        private const string SessionKey = "verification_code";
        private const string Chars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const int Length = 4;

        /// <summary>A new random code, kept in the session in place of the previous one.</summary>
        public static string NewCode(HttpSessionState session)
        {
            var bytes = new byte[Length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            var code = new char[Length];
            for (int i = 0; i < Length; i++)
            {
                code[i] = Chars[bytes[i] % Chars.Length];
            }
            var text = new string(code);
            session[SessionKey] = text;
            return text;
        }

        /// <summary>The code drawn on a small PNG with some noise lines.</summary>
        public static byte[] Draw(string code)
        {
            var random = new Random();
            using (var image = new Bitmap(90, 32))
            using (var g = Graphics.FromImage(image))
            using (var font = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.White);
                for (int i = 0; i < 6; i++)
                {
                    using (var pen = new Pen(Color.FromArgb(random.Next(150, 220), random.Next(150, 220), random.Next(150, 220))))
                    {
                        g.DrawLine(pen, random.Next(90), random.Next(32), random.Next(90), random.Next(32));
                    }
                }
                for (int i = 0; i < code.Length; i++)
                {
                    using (var brush = new SolidBrush(Color.FromArgb(random.Next(0, 120), random.Next(0, 120), random.Next(0, 120))))
                    {
                        g.DrawString(code[i].ToString(), font, brush, 4 + i * 21, random.Next(2, 8));
                    }
                }
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// True when the typed code matches the one in the session. The stored code is removed, so a
        /// second try needs a new image.
        /// </summary>
        public static bool Validation(string code)
        {
            var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
            if (session == null)
            {
                return false;
            }
            var stored = session[SessionKey] as string;
            session.Remove(SessionKey);
            return !string.IsNullOrWhiteSpace(code) && stored != null
                && string.Equals(stored, code.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// VerificationCode.axd: a new code image for the login page (registered in Web.config).
    /// </summary>
    public class VerificationCodeHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            var image = VerificationCode.Draw(VerificationCode.NewCode(context.Session));
            context.Response.ContentType = "image/png";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.BinaryWrite(image);
        }
    }
}
