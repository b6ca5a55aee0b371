/*
 * Callback that takes one untyped state object and returns nothing.
 */
namespace MelsaRia.Tools.Threading
{
    public delegate void ThreadPoolDelegate(object o);
}
