/*
 * Defines the data contracts that form the body of a change notification. A request pairs the time
 * of the change with one info object. The info base class carries the operation, and two
 * subclasses add either a code system ID or a value set ID. The KnownType attributes let the
 * serializer write either subclass where the base type is declared, marking it with its contract
 * name.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using MinoTia.Tracing; 

namespace MinoTia.EVS.CTSEventing
{
    /// <summary>
    /// On the wire this is NotificationInfoRequest, not the class name.
    /// </summary>
    [DataContract(Namespace = "urn://EVSEventing", Name = "NotificationInfoRequest")]
    public class NotificaInfoRequest
    {  
        private NotificationInfo infoField;
        private DateTime occuringTimeField;

        /// <summary>
        /// Order puts OccuringTime before Info. Neither is required, so a missing element reads
        /// back as DateTime.MinValue or null.
        /// </summary>
        [DataMember(IsRequired = false, Name = "OccuringTime", Order = 1)]
        public DateTime occuringTime
        {
            get { return occuringTimeField; }
            set { occuringTimeField = value; }
        }

        [DataMember(IsRequired = false, Name = "Info", Order = 2)]
        public NotificationInfo Info
        {
            get { return infoField; }
            set { infoField = value; }
        }

        /// <summary>
        /// Leaves Info null and the time at DateTime.MinValue.
        /// </summary>
        public NotificaInfoRequest() { }
        /// <summary>
        /// Stores both values as given, with no checks, and traces entry and exit.
        /// </summary>
        public NotificaInfoRequest(NotificationInfo info, DateTime occuringTime)
        { 
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                this.infoField = info;
                this.occuringTimeField = occuringTime;
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }
    }
 
    /// <summary>
    /// Without these, serializing a CodeSystemEventInfo through the base-typed Info member would
    /// throw a SerializationException.
    /// </summary>
    [KnownType(typeof(ValueSetIEventInfo))]
    [KnownType(typeof(CodeSystemEventInfo))]
    [DataContract(Namespace = "urn://EVSEventing", Name = "NotificationInfo")]
    public class NotificationInfo
    {
        private string operationField;

        /// <summary>
        /// Base members are written before derived ones, so Operation precedes the ID element.
        /// </summary>
        [DataMemberAttribute(IsRequired = false, Name = "Operation", Order = 1)]
        public string Operation
        {
            get
            {
                return this.operationField;
            }
            set
            {

                this.operationField = value;
            }
        }


        public NotificationInfo(string operation)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                this.operationField = operation;
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }

        public NotificationInfo()
        {
        }
    }

    [DataContract(Namespace = "urn://EVSEventing", Name = "CodeSystemEventInfo")]
    public class CodeSystemEventInfo : NotificationInfo
    {
        private string codeSystemId;
        /// <summary>
        /// Required, and null is not emitted, so serializing a null CodeSystemID throws.
        /// NotifyCodeSystem keeps null and empty IDs from reaching this.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "CodeSystemID", Order = 1)] 
        public string CodeSystemID
        {
            get
            {
                return this.codeSystemId;
            }
            set
            {

                this.codeSystemId = value;
            }
        }

        public CodeSystemEventInfo(string operation, string codeSystemId)
            :base(operation)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
               this.codeSystemId = codeSystemId;
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }

        public CodeSystemEventInfo()
        {
        }
    }

    
    /// <summary>
    /// The contract name ValueSetEventInfo differs from the class name.
    /// </summary>
    [DataContract(Namespace = "urn://EVSEventing", Name = "ValueSetEventInfo")]
    public class ValueSetIEventInfo : NotificationInfo
    {
        private string valueSetID;

        /// <summary>
        /// Optional, so a null ValueSetID just leaves the element out.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "ValueSetID", Order = 1)]
        public string ValueSetID
        {
            get
            {
                return this.valueSetID;
            }
            set
            {
                this.valueSetID = value;
            }
        }

        public ValueSetIEventInfo(string operation, string valueSetID)
            :base(operation)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                this.valueSetID = valueSetID;
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }

        public ValueSetIEventInfo()
        {
        }
    }
}
