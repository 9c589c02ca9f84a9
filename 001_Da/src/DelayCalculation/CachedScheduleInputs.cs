using System;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>
        /// Schedule inputs lent out by a ScheduleInputsOutputsCache. Disposing it checks the
        /// inputs back in.
        /// </summary>
        public partial class CachedScheduleInputs
        {
            public CachedScheduleInputs(Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs, Action checkIn)
            {
                this.inputs = inputs;
                this.onDispose = FuncConvert.FromAction(checkIn);
            }

            public void Dispose()
            {
                onDispose.Invoke(null);
            }
        }

        /// <summary>
        /// Schedule inputs lent out by a ScheduleInputsOutputsCache together with the engine
        /// outputs computed on them. Disposing it checks the inputs back in.
        /// </summary>
        public sealed class CachedScheduleInputsAndOutputs : IDisposable
        {
            private readonly Action checkIn;

            public CachedScheduleInputsAndOutputs(Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs, Types.ScheduleCalculationOutputs outputs, Action checkIn)
            {
                this.inputs = inputs;
                this.outputs = outputs;
                this.checkIn = checkIn;
            }

            public Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs { get; }
            public Types.ScheduleCalculationOutputs outputs { get; }

            public void Dispose()
            {
                checkIn();
            }
        }
    }
}
