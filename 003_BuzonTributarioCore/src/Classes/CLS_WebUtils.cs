using System;
using System.Net;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// The process-wide cookie store of the SAT web sessions, shared by the web classes and the browsers
    /// they drive; DeleteCookies starts a clean session before a new login.
    /// </summary>
    public static class CLS_WebUtils
    {
        public static CookieContainer Cookies { get; private set; } = new CookieContainer();

        /// <summary>
        /// The Cookie header ("name=value; name2=value2") that the store sends to the given URL.
        /// </summary>
        public static string GetCookie(string url)
        {
            return Cookies.GetCookieHeader(new Uri(url));
        }

        /// <summary>
        /// A new container holding copies of the cookies that the store sends to the given URL.
        /// </summary>
        public static CookieContainer GetCookieContainer(Uri url)
        {
            CookieContainer container = new CookieContainer();
            foreach (Cookie cookie in Cookies.GetCookies(url))
            {
                container.Add(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain)
                {
                    Secure = cookie.Secure,
                    HttpOnly = cookie.HttpOnly,
                    Expires = cookie.Expires
                });
            }
            return container;
        }

        public static void DeleteCookies()
        {
            Cookies = new CookieContainer();
        }
    }
}
