// Stand-in for EO.WebEngine (Engine, CookieManager, Cookie): the engine's own plain cookie store.
using System.Collections.Generic;

namespace EO.WebEngine
{
    public class Engine
    {
        public CookieManager CookieManager { get; } = new CookieManager();
    }

    public class CookieManager
    {
        private readonly List<Cookie> _cookies = new List<Cookie>();

        /// <summary>
        /// Adds the cookie, replacing one with the same name and domain.
        /// </summary>
        public void SetCookie(Cookie cookie)
        {
            _cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain);
            _cookies.Add(cookie);
        }
    }

    public class Cookie
    {
        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
        public string Domain { get; set; }
    }
}
