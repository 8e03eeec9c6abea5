// Stand-in for the security service: audit trail in memory, policies from a table the host sets, the signing reasons.
using System;
using System.Collections.Generic;
using NanoDropOne.Clients.Core.Interfaces.Security;
using SecurityInterfaces;

namespace Engines
{
    public class AuditRecord
    {
        public AuditEventId EventId { get; set; }

        public AuditEventCategory Category { get; set; }

        public string Reason { get; set; }
    }

    public class SecurityService : ISecurityService
    {
        /// <summary>
        /// The audit trail, oldest first. Lock it to read while server replies may still add to it.
        /// </summary>
        public List<AuditRecord> AuditTrail { get; } = new List<AuditRecord>();

        /// <summary>
        /// Policy values by name, e.g. "options ForceSignExperiment"; a missing policy is off.
        /// </summary>
        public Dictionary<string, bool> Policies { get; } = new Dictionary<string, bool>();

        public IEnumerable<string> SignatureReasons { get; } = new List<string> { "Reviewed", "Approved", "Export" };

        public void AddAuditEvent(AuditEventId eventId, AuditEventCategory category, AuditEventSeverity severity,
            List<string> descriptions, string reason, Guid eventGuid, string source)
        {
            lock (AuditTrail)
            {
                AuditTrail.Add(new AuditRecord { EventId = eventId, Category = category, Reason = reason });
            }
        }

        public bool GetBooleanPolicyValue(string policyName) => Policies.TryGetValue(policyName, out var value) && value;
    }
}
