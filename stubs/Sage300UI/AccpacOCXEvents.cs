// Part of the stand-in for the Sage 300 UI host control: the arguments of its events, which
// IAccpacOCXCtl.cs names. Nothing here reads them, so they carry nothing.
using System;

namespace Veltato.Sage300.UI.OCX
{
    public class AfterCtlClickEvent : EventArgs { }

    public class BeforeCtlClickEvent : EventArgs { }

    public class OnLaunchObjectEvent : EventArgs { }

    public class OnLaunchURLEvent : EventArgs { }

    public class OnPopupClosedEvent : EventArgs { }

    public class OnPopupOpenedEvent : EventArgs { }

    public class OnUIForceSizeEvent : EventArgs { }
}
