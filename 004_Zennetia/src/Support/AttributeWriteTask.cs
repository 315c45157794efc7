namespace Support
{
    using System;
    using System.Collections.Generic;

    using Zennetia.SyraLor.Diagnostics;
    using Zennetia.SyraLor.GeoStream.Server;

    /// <summary>
    /// Encapsulates a task that can be added to the worker pool to write a login request to the attribute store.
    /// </summary>
    internal class AttributeWriteTask : WorkerPoolTask
    {
        /// <summary>
        /// The login GUID identifies the attribute record and also forms the task's request key.
        /// </summary>
        private readonly string loginGuid;
        private readonly Dictionary<string, string> attributes;
        private readonly ILogger logger;
        private readonly IAttributeStore attributeStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeWriteTask"/> class.
        /// </summary>
        /// <param name="attributeStore">The attribute store to write the login request to.</param>
        /// <param name="loginGuid">Login Guid of the login request.</param>
        /// <param name="attributes">Attributes that should be associated with the login
        /// request.</param>
        /// <param name="logger"> Attribute logger </param>
        internal
            AttributeWriteTask(IAttributeStore attributeStore, string loginGuid, Dictionary<string, string> attributes, ILogger logger )
            : base(WorkerPoolType.WaitIntensive, logger, TimeSpan.Zero)
        {
            this.loginGuid = loginGuid;
            this.attributes = attributes;
            this.attributeStore = attributeStore;
            this.logger = logger;
        }

        public override string RequestKey
        {
            get
            {
                // For example, GUID "abc" gives the key "LoginRequestWriteTask_abc", so two tasks
                // for the same login share one key.
                return string.Format("LoginRequestWriteTask_{0}", this.loginGuid);
            }
        }

        public override void DoJob()
        {
            // The attribute dictionary is passed by reference, so changes the caller makes before
            // the job runs show up in what gets stored.
            this.attributeStore.SetAttributes(this.loginGuid, this.attributes);
        }

        public override void Fail(string message)
        {
           
        }
    }
}
