using System;

namespace Pegasus.Common.Contracts.BaseDefinitions
{
    /// <summary>
    /// One electronic signature of a record: who signed, when, why, and whether it still verifies.
    /// </summary>
    public class SignatureEntry
    {
        public string Signer { get; set; }

        public DateTime SignAt { get; set; }

        public string Reason { get; set; }

        public bool IsValid { get; set; }
    }
}
