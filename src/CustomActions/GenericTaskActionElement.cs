using System;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// Class used to manage generic custom action sequence. 
    /// No Action specified at this level: to support action, extend this class
    /// </summary>
    public class GenericTaskActionElement
    {
        /// <summary>
        /// Status enumeration 
        /// </summary>
        public enum enumActionStatus
        {
            /// <summary>
            /// Action to exec
            /// </summary>
            ToExec = 0,
            /// <summary>
            /// Running action
            /// </summary>
            Running,
            /// <summary>
            /// Success completion
            /// </summary>
            Success,
            /// <summary>
            /// Failed completion
            /// </summary>
            Failed
        };
        /// <summary>
        /// Status of action
        /// </summary>
        public enumActionStatus enStatus = enumActionStatus.ToExec;

        //internal variables
        private string _ActionType = string.Empty;
        private string _ActionName = string.Empty;
        private string _StatusMessage = string.Empty;
        private int _StatusCounter = 0;
        private int _StatusCounterMax = 0;
        private string _ResultMessage = string.Empty;
        private string _VariableName = string.Empty;
        private string _VariableValue = string.Empty;
        private string _VariableStatus = string.Empty;

        /// <summary>
        /// Action type of this element
        /// </summary>
        public string ActionType
        {
            get
            {
                return _ActionType;
            }
            set
            {
                _ActionType = value;
            }
        }

        /// <summary>
        /// Name of the action
        /// </summary>
        public string ActionName
        {
            get
            {
                return _ActionName;
            }
            set
            {
                _ActionName = value;
            }
        }

        /// <summary>
        /// Status message related to this action
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return _StatusMessage;
            }
            set
            {
                _StatusMessage = value;
            }
        }

        /// <summary>
        /// Percentage achieved in this action
        /// </summary>
        public int StatusCounter
        {
            get
            {
                return _StatusCounter;
            }
            set
            {
                _StatusCounter = value;
            }
        }

        /// <summary>
        /// Maximum of percentage achieved by this action
        /// </summary>
        public int StatusCounterMax
        {
            get
            {
                return _StatusCounterMax;
            }
            set
            {
                _StatusCounterMax = value;
            }
        }

        /// <summary>
        /// Message after returning from this action
        /// </summary>
        public string ResultMessage
        {
            get
            {
                return _ResultMessage;
            }
            set
            {
                _ResultMessage = value;
            }
        }
        /// <summary>
        /// Variable to share  
        /// </summary>
        public string VariableName
        {
            get
            {
                return _VariableName;
            }
            set
            {
                _VariableName = value;
            }
        }

        /// <summary>
        /// Variable to share  
        /// </summary>
        public string VariableValue
        {
            get
            {
                return _VariableValue;
            }
            set
            {
                _VariableValue = value;
            }
        }
        /// <summary>
        /// Variable to share  
        /// </summary>
        public string VariableStatus
        {
            get
            {
                return _VariableStatus;
            }
            set
            {
                _VariableStatus = value;
            }
        }
        /// <summary>
        /// Generic custom object
        /// </summary>
        public object CustomObject;

    }

}
