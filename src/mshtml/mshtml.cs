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

#region Interfaces

/// <summary>
/// The event object handed to document event handlers. No member is called here, so none is
/// declared.
/// </summary>
[ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.IHTMLEventObj")]
public interface IHTMLEventObj
{
}

/// <summary>
/// The document's event source. A handler is attached to one of its events by the interface GUID
/// and the event's DispId.
/// </summary>
[ComImport, Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2")]
public interface HTMLDocumentEvents2
{
    [DispId(1023)]
    bool oncontextmenu([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}
#endregion
