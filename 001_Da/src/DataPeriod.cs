using System;

namespace Da
{
    /// <summary>
    /// One data period of a unified schedule, the span between two consecutive snapshots, with
    /// the decomposition of its changes into synthetic events.
    /// </summary>
    [Serializable]
    public sealed class DataPeriod<TCalendar>
    {
        public DataPeriodDecomposition decomposition { get; }

        public DataPeriod(DataPeriodDecomposition decomposition)
        {
            this.decomposition = decomposition;
        }
    }

    /// <summary>
    /// The synthetic events a data period's changes decompose into.
    /// </summary>
    [Serializable]
    public sealed class DataPeriodDecomposition
    {
        public SyntheticEvent[] solution { get; }

        public DataPeriodDecomposition(SyntheticEvent[] solution)
        {
            this.solution = solution;
        }
    }
}
