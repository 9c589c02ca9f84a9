/*
 * Wraps the Elmish program's init, update and bindings functions, plus two model-to-message
 * mappings, as F# function objects so they can be handed to Elmish.WPF. It also holds a second
 * static class of shared default values. Each stateless wrapper exposes one static instance for
 * reuse. The update wrapper instead carries an ApplicationContext given at construction and
 * forwards it to update with every message. The static class keeps two annotation pages built from
 * empty int arrays, an element handle built from two zeros, and fixed-order arrays of label, color
 * and timeline partition modes.
 */
using Elmish.WPF;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Windows;
using Types;
namespace Da
{
    using Msg = Program.Msg;
    using Model = Program.Model;
    using Binding = Elmish.WPF.Binding<Program.Model, Program.Msg>;

    public static partial class Program
    {
        [Serializable]
        internal sealed partial class ij : FSharpFunc<Model, Msg>
        {
            /// <summary>
            /// Ignores the model, so whatever its state the result is always the FlushLogs message.
            /// </summary>
            public override Msg Invoke(Model m) => Msg.FlushLogs;

            internal static readonly ij anm = new ij();
        }

        [Serializable]
        internal sealed class ik : FSharpFunc<Model, Msg>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ik() { }
            public override Msg Invoke(Model m)
            {
                // When the model's aja flag is set the result is NoOp; otherwise it is Exit.
                if (m.aja) return Msg.NoOp;
                else return Msg.Exit;
            }

            internal static readonly ik ann = new ik();
        }

        [Serializable]
        internal sealed class il : FSharpFunc<Unit, Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal il() { }
            /// <summary>
            /// The Unit argument is ignored, and each call runs init again to return the starting
            /// model with its initial command list.
            /// </summary>
            public override Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> Invoke(Unit a) => init();

            internal static readonly il ano = new il();
        }

        [Serializable]
        internal sealed class im : OptimizedClosures.FSharpFunc<Msg, Model, Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>>>
        {
            /// <summary>
            /// Set by the constructor; the same context goes to update for every message this
            /// closure handles.
            /// </summary>
            public ApplicationContext appCtx;

            [System.Diagnostics.DebuggerNonUserCode]
            internal im(ApplicationContext appCtx) { this.appCtx = appCtx; }

            /// <summary>
            /// The two-argument Invoke lets the message and the model be applied in one call
            /// instead of one at a time.
            /// </summary>
            public override Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> Invoke(Msg msg, Model model)
                => update(appCtx, msg, model);

        }

        [Serializable]
        internal sealed class io : OptimizedClosures.FSharpFunc<Model, FSharpFunc<Msg, Unit>, FSharpList<Binding>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal io() { }
            public override FSharpList<Binding> Invoke(Model a, FSharpFunc<Msg, Unit> b) =>
                    bindings(a, b);
            internal static readonly io anp = new io();
        }
    }
}

namespace h.o
{
    internal static class Program
    {
        static readonly internal Da.Shared.AnnotationPage anq = new Da.Shared.AnnotationPage(new int[] { });

        /// <summary>
        /// Both constructor values are zero.
        /// </summary>
        static readonly internal Da.Shared.ElementHandle anr =
            new Da.Shared.ElementHandle(0, 0);

        static readonly internal Da.Shared.LabelsMode[] ans
          = new Da.Shared.LabelsMode[]
            {
            Da.Shared.LabelsMode.NoLabel
           ,Da.Shared.LabelsMode.ActCodeOnly
           ,Da.Shared.LabelsMode.ActCodeAndName
            };

        /// <summary>
        /// Six color modes in a fixed order, starting with NoColors at index 0.
        /// </summary>
        static readonly internal Da.Shared.ColorsMode[] ant
          = new Da.Shared.ColorsMode[]
            {
                Da.Shared.ColorsMode.NoColors
               ,Da.Shared.ColorsMode.WbsColors
               ,Da.Shared.ColorsMode.CalendarColors
               ,Da.Shared.ColorsMode.ConstraintColors
               ,Da.Shared.ColorsMode.StartDateColors
               ,Da.Shared.ColorsMode.FinishDateColors
            };

        /// <summary>
        /// Three partition schemes in a fixed order, with Compressed at index 0.
        /// </summary>
        static readonly internal Da.Shared.TimelinePartitionScheme[] anu
          = new Da.Shared.TimelinePartitionScheme[]
            {
                Da.Shared.TimelinePartitionScheme.Compressed
                ,Da.Shared.TimelinePartitionScheme.Daily
                ,Da.Shared.TimelinePartitionScheme.Weekly
            };

        static readonly internal Da.Shared.AnnotationPage anv = new Da.Shared.AnnotationPage(new int[] { });

        static internal int anw;
    }
}
