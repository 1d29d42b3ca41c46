// Stand-in for EO.WebBrowser.DOM (Window, Document, Element): the DOM objects a loaded page would give.
using System.Collections.Generic;

namespace EO.WebBrowser.DOM
{
    public class Window
    {
        internal Window(Document document)
        {
            this.document = document;
        }

        public Document document { get; }
    }

    public class Document
    {
        private readonly List<Element> _elements = new List<Element>();

        /// <summary>
        /// Nothing ever fills _elements, so this stub's getElementById always returns null, whereas
        /// EO.WebBrowser searches the loaded page.
        /// </summary>
        public Element getElementById(string id)
        {
            return _elements.Find(e => e.id == id);
        }
    }

    public class Element
    {
        internal Element(string id, string innerHTML)
        {
            this.id = id;
            this.innerHTML = innerHTML;
        }

        public string id { get; }
        public string innerHTML { get; }
    }
}
