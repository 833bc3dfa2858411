/*
 * How IMFAttributes.Compare matches two attribute stores.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// OUR_ITEMS checks only this store's keys, THEIR_ITEMS only pTheirs' keys, and ALL_ITEMS needs
    /// both stores to hold the same keys and values.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum MF_ATTRIBUTES_MATCH_TYPE
    {
        MF_ATTRIBUTES_MATCH_OUR_ITEMS = 0,
        MF_ATTRIBUTES_MATCH_THEIR_ITEMS = 1,
        MF_ATTRIBUTES_MATCH_ALL_ITEMS = 2,
        MF_ATTRIBUTES_MATCH_INTERSECTION = 3,
        MF_ATTRIBUTES_MATCH_SMALLER = 4,
    }
}
