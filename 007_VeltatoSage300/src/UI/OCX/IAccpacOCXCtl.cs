using System;

namespace Veltato.Sage300.UI.OCX
{
    /// Delegate used to override COM control event definitions.
    public delegate void AfterCtlClickEventHandler(object sender, AfterCtlClickEvent e);

    /// Delegate used to override COM control event definitions.
    public delegate void BeforeCtlClickEventHandler(object sender, BeforeCtlClickEvent e);

    /// Delegate used to override COM control event definitions.
    public delegate void OnLaunchObjectEventHandler(object sender, OnLaunchObjectEvent e);

    /// Delegate used to override COM control event definitions.
    public delegate void OnLaunchURLEventHandler(object sender, OnLaunchURLEvent e);

    /// Delegate used to override COM control event definitions.
    public delegate void OnPopupClosedEventHandler(object sender, OnPopupClosedEvent e);

    /// Delegate used to override COM control event definitions.
    public delegate void OnPopupOpenedEventHandler(object sender, OnPopupOpenedEvent e);

    /// Delegate used to override COM control event definitions.
    public delegate void OnUIForceSizeEventHandler(object sender, OnUIForceSizeEvent e);
}
