// Stand-in for the mshtml interop (IHTMLScriptElement): the script element interface the code casts a DOM element to.
namespace mshtml
{
    public interface IHTMLScriptElement
    {
        string type { get; set; }
        string text { get; set; }
    }
}
