using System;

namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    /// <summary>
    /// Enum CurrentCollectionModeEnum
    /// </summary>
    public enum CurrentCollectionModeEnum
    {
        /// <summary>
        /// Collect Blank button clicked.
        /// </summary>
        CollectBlank = 0, // Collect Blank
        /// <summary>
        /// Collect Sample button clicked.
        /// </summary>
        CollectSample = 1, // Collect sample.
        /// <summary>
        /// Collect Reference button clicked.
        /// </summary>
        CollectReference = 2,
        /// <summary>
        /// Collect Standard button clicked.
        /// </summary>
        CollectStandard = 3,
        /// <summary>
        /// Recollect Reference
        /// </summary>
        ReCollectReference = 4,
        /// <summary>
        /// Recollect Standard
        /// </summary>
        ReCollectStandard = 5
    }
}
