// Stand-in for the maker's NanoDropOne.Clients.Core.Interfaces.Security library: the client of the security/audit service.
using System;
using System.Collections.Generic;
using SecurityInterfaces;

namespace NanoDropOne.Clients.Core.Interfaces.Security
{
    public interface ISecurityService
    {
        /// <summary>
        /// Appends a record to the audit trail.
        /// </summary>
        void AddAuditEvent(AuditEventId eventId, AuditEventCategory category, AuditEventSeverity severity,
            List<string> descriptions, string reason, Guid eventGuid, string source);

        /// <summary>
        /// The configured value of a boolean policy, e.g. "options ForceSignExperiment".
        /// </summary>
        bool GetBooleanPolicyValue(string policyName);

        /// <summary>
        /// The configured reasons a signer may choose from.
        /// </summary>
        IEnumerable<string> SignatureReasons { get; }
    }
}
