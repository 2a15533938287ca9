using System;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// Delegate: notify status to gui
    /// </summary>
    /// <param name="sender">Source of this event</param>
    /// <param name="a">Arguments of the event</param>
    public delegate void NotifyGuiEventHandler(object sender, NotifyGuiEventArgs a);

    /// <summary>
    /// Arguments of the event: the action element notified to gui
    /// </summary>
    public class NotifyGuiEventArgs : EventArgs
    {
        public GenericTaskActionElement actionInfo;

        public NotifyGuiEventArgs(GenericTaskActionElement actionInfo)
        {
            this.actionInfo = actionInfo;
        }
    }
}
