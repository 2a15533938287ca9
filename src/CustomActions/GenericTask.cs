/*
 * Lets a setup task send status to a GUI through one multicast event, NotifyGuiEvent. Listeners
 * are attached with SetEventHandler. Each FireNotifyGuiEvent overload packs its arguments into a
 * GenericTaskActionElement, wraps it in NotifyGuiEventArgs and raises the event with the task as
 * sender. With no listener attached, nothing is raised.
 */
namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    public class GenericTask
    {
        #region Notify Event to gui

        public event NotifyGuiEventHandler NotifyGuiEvent;
        /// <summary>
        /// Adds to the existing handlers rather than replacing them, so registering the same
        /// delegate twice makes it run twice per event.
        /// </summary>
        public void SetEventHandler(NotifyGuiEventHandler evtHandler)
        {
            //delegate combine
            NotifyGuiEvent += evtHandler;
        }
        /// <summary>
        /// Returns the combined delegate, or null when none is attached. The result can be passed
        /// to another task's SetEventHandler so that both tasks report to the same listeners.
        /// </summary>
        public NotifyGuiEventHandler GetEventHandler()
        {
            return NotifyGuiEvent;
        }
        /// <summary>
        /// Variable-style notification with the status fixed to "Normal".
        /// </summary>
        public void FireNotifyGuiEvent(string strActionName, string strVariableName, string strVariableValue)
        {
            string strVariableStatus = "Normal";
            FireNotifyGuiEvent(strActionName, strVariableName, strVariableValue, strVariableStatus);
        }

        /// <summary>
        /// The element is built before the listener check but is sent only when at least one
        /// handler is attached. Progress and status-text fields are not set here.
        /// </summary>
        public void FireNotifyGuiEvent(string strActionName, string strVariableName, string strVariableValue, string strVariableStatus)
        {
            GenericTaskActionElement actionInfo = new GenericTaskActionElement();
            actionInfo.ActionName = strActionName;
            actionInfo.VariableName = strVariableName;
            actionInfo.VariableValue = strVariableValue;
            actionInfo.VariableStatus = strVariableStatus;
            if (NotifyGuiEvent != null) // not listenig event
            {
                NotifyGuiEventArgs eventargs = new NotifyGuiEventArgs(actionInfo);
                NotifyGuiEvent(this, eventargs);
            }
        }

        /// <summary>
        /// Sends an element the caller has filled in, without changing it.
        /// </summary>
        public void FireNotifyGuiEvent(GenericTaskActionElement actionInfo)
        {
            if (NotifyGuiEvent != null) // not listenig event
            {
                NotifyGuiEventArgs eventargs = new NotifyGuiEventArgs(actionInfo);
                NotifyGuiEvent(this, eventargs);
            }
        }
        /// <summary>
        /// Marks the action as Running with both counters at 0. The status text is fixed at "Step
        /// 0/1" and is not built from the counters.
        /// </summary>
        public void FireNotifyGuiEvent(string strActionNameInProgress)
        {
            if (NotifyGuiEvent != null) // not listenig event
            {
                GenericTaskActionElement actionInfo = new GenericTaskActionElement();
                actionInfo.enStatus = GenericTaskActionElement.enumActionStatus.Running;
                actionInfo.ActionName = strActionNameInProgress;
                actionInfo.ActionType = "Application Task";
                actionInfo.StatusCounter = 0;
                actionInfo.StatusCounterMax = 0;
                actionInfo.StatusMessage = string.Format("Step {0}/{1}", 0, 1);
                actionInfo.ResultMessage = "Work in progress...";
                NotifyGuiEventArgs eventargs = new NotifyGuiEventArgs(actionInfo);
                NotifyGuiEvent(this, eventargs);
            }
        }
        /// <summary>
        /// Running notification with real progress, so counter 2 and max 5 give "Step 2/5". Neither
        /// value is range-checked.
        /// </summary>
        public void FireNotifyGuiEvent(string strActionNameInProgress, int iProgressCounter, int iProgressMax)
        {
            if (NotifyGuiEvent != null) // not listenig event
            {
                GenericTaskActionElement actionInfo = new GenericTaskActionElement();
                actionInfo.enStatus = GenericTaskActionElement.enumActionStatus.Running;
                actionInfo.ActionName = strActionNameInProgress;
                actionInfo.ActionType = "Application Task";
                actionInfo.StatusCounter = iProgressCounter;
                actionInfo.StatusCounterMax = iProgressMax;
                actionInfo.StatusMessage = string.Format("Step {0}/{1}", iProgressCounter, iProgressMax);
                actionInfo.ResultMessage = "Work in progress...";
                NotifyGuiEventArgs eventargs = new NotifyGuiEventArgs(actionInfo);
                NotifyGuiEvent(this, eventargs);
            }
        }

        /// <summary>
        /// Unlike the string-only overloads, the first string here is the variable name and the
        /// second is the action name. Only the extra leading string sets it apart from the
        /// three-argument progress overload.
        /// </summary>
        public void FireNotifyGuiEvent(string strVariableName, string strActionNameInProgress, int iProgressCounter, int iProgressMax)
        {
            if (NotifyGuiEvent != null) // not listenig event
            {
                GenericTaskActionElement actionInfo = new GenericTaskActionElement();
                actionInfo.enStatus = GenericTaskActionElement.enumActionStatus.Running;
                actionInfo.ActionName = strActionNameInProgress;
                actionInfo.ActionType = "Application Task";
                actionInfo.VariableName = strVariableName;
                actionInfo.StatusCounter = iProgressCounter;
                actionInfo.StatusCounterMax = iProgressMax;
                actionInfo.StatusMessage = string.Format("Step {0}/{1}", iProgressCounter, iProgressMax);
                actionInfo.ResultMessage = "Work in progress...";
                NotifyGuiEventArgs eventargs = new NotifyGuiEventArgs(actionInfo);
                NotifyGuiEvent(this, eventargs);
            }
        }

        #endregion


    }
}
