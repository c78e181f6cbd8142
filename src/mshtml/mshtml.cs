using System.Runtime.InteropServices;
#pragma warning disable IDE1006 // Naming Styles
namespace mshtml;

#region Delegates

/// <summary>
/// TypeIdentifier lets this local definition stand in for the MSHTML type, so the interop assembly
/// need not be shipped.
/// </summary>
[TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_oncontextmenuEventHandler")]
public delegate bool HTMLDocumentEvents2_oncontextmenuEventHandler([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
#endregion
