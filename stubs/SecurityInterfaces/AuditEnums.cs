// Stand-in for the maker's SecurityInterfaces library: the audit-trail event kinds.
namespace SecurityInterfaces
{
    public enum AuditEventId
    {
        Experiment,
        NormalExperimentNameDataChange,
        DataReview,
        PrintingReport,
        ExportData,
        ExportFailed,
        ExportRecordSigned,
        ExportRecordSigningFailed,
        ImportDataFileSignFiled,
        E_Sig,
        SignatureSucceeded
    }

    public enum AuditEventCategory
    {
        Data,
        DataChange,
        DataChanged = DataChange,
        ModifyDB,
        ESignature,
        EsigAttempt,
        TransactionFailed,
        UserAction
    }

    public enum AuditEventSeverity
    {
        None,
        Informational,
        Information = Informational,
        Low
    }
}
