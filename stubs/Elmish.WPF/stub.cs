// Stand-in for the Elmish.WPF package, which is not served here: the members 001_Da calls. It runs
// the Elmish loop through the served Elmish package and, in place of WPF's data binding, exposes
// the bindings by name as the window's DataContext (a ViewModel): read a value, set a two-way
// value, execute a command with its parameter, reach a sub-model's view-model, list a sub-model
// sequence; each is refreshed on every new model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Elmish.WPF
{
    /// <summary>One named binding: it makes the slot that a view-model keeps under that name.</summary>
    public sealed class Binding<TModel, TMsg>
    {
        public string Name { get; }
        internal readonly Func<FSharpFunc<TMsg, Unit>, Slot<TModel>> CreateSlot;

        internal Binding(string name, Func<FSharpFunc<TMsg, Unit>, Slot<TModel>> createSlot)
        {
            Name = name;
            CreateSlot = createSlot;
        }
    }

    /// <summary>What a view-model holds for one binding, given the current model.</summary>
    internal class Slot<TModel>
    {
        protected TModel model;
        private readonly Func<TModel, object> get;
        private readonly Action<object, TModel> set;

        internal Slot(Func<TModel, object> get, Action<object, TModel> set = null)
        {
            this.get = get;
            this.set = set;
        }

        public virtual object Value => get(model);
        public virtual void Update(TModel newModel) => model = newModel;

        public void Set(object value)
        {
            if (set == null) throw new InvalidOperationException("The binding is one-way.");
            set(value, model);
        }
    }

    /// <summary>A command slot: it can execute when exec gives a message for the parameter and model.</summary>
    internal sealed class CommandSlot<TModel, TMsg> : Slot<TModel>, ICommand
    {
        private readonly Func<object, TModel, FSharpValueOption<TMsg>> exec;
        private readonly FSharpFunc<TMsg, Unit> dispatch;

        internal CommandSlot(Func<object, TModel, FSharpValueOption<TMsg>> exec, FSharpFunc<TMsg, Unit> dispatch) : base(null)
        {
            this.exec = exec;
            this.dispatch = dispatch;
        }

        public override object Value => this;
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => exec(parameter, model).IsSome;

        public void Execute(object parameter)
        {
            FSharpValueOption<TMsg> msg = exec(parameter, model);
            if (msg.IsSome) dispatch.Invoke(msg.Value);
        }

        public override void Update(TModel newModel)
        {
            base.Update(newModel);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A sub-model sequence: one view-model per sub-model, kept by id between updates.</summary>
    internal sealed class SubModelSeqSlot<TModel, TSub, TId, TMsg> : Slot<TModel>
    {
        private readonly Func<TModel, IEnumerable<TSub>> getSubModels;
        private readonly Func<TSub, TId> getId;
        private readonly FSharpList<Binding<Tuple<TModel, TSub>, TMsg>> bindings;
        private readonly FSharpFunc<TMsg, Unit> dispatch;
        private List<ViewModel<Tuple<TModel, TSub>, TMsg>> items = new List<ViewModel<Tuple<TModel, TSub>, TMsg>>();
        private Dictionary<TId, ViewModel<Tuple<TModel, TSub>, TMsg>> byId = new Dictionary<TId, ViewModel<Tuple<TModel, TSub>, TMsg>>();

        internal SubModelSeqSlot(Func<TModel, IEnumerable<TSub>> getSubModels, Func<TSub, TId> getId, FSharpList<Binding<Tuple<TModel, TSub>, TMsg>> bindings, FSharpFunc<TMsg, Unit> dispatch) : base(null)
        {
            this.getSubModels = getSubModels;
            this.getId = getId;
            this.bindings = bindings;
            this.dispatch = dispatch;
        }

        public override object Value => items;

        public override void Update(TModel newModel)
        {
            base.Update(newModel);
            var nextById = new Dictionary<TId, ViewModel<Tuple<TModel, TSub>, TMsg>>();
            var nextItems = new List<ViewModel<Tuple<TModel, TSub>, TMsg>>();
            foreach (TSub sub in getSubModels(newModel))
            {
                TId id = getId(sub);
                var subModel = Tuple.Create(newModel, sub);
                if (byId.TryGetValue(id, out var vm)) vm.Update(subModel);
                else vm = new ViewModel<Tuple<TModel, TSub>, TMsg>(subModel, dispatch, bindings);
                nextById[id] = vm;
                nextItems.Add(vm);
            }
            byId = nextById;
            items = nextItems;
        }
    }

    /// <summary>A sub-model that may be missing: one view-model while it is there (kept between updates), null while it is not.</summary>
    internal sealed class SubModelOptSlot<TModel, TSub, TSubMsg> : Slot<TModel>
    {
        private readonly Func<TModel, FSharpValueOption<TSub>> getSubModel;
        private readonly FSharpList<Binding<Tuple<TModel, TSub>, TSubMsg>> bindings;
        private readonly FSharpFunc<TSubMsg, Unit> dispatch;
        private ViewModel<Tuple<TModel, TSub>, TSubMsg> viewModel;

        internal SubModelOptSlot(Func<TModel, FSharpValueOption<TSub>> getSubModel, FSharpList<Binding<Tuple<TModel, TSub>, TSubMsg>> bindings, FSharpFunc<TSubMsg, Unit> dispatch) : base(null)
        {
            this.getSubModel = getSubModel;
            this.bindings = bindings;
            this.dispatch = dispatch;
        }

        public override object Value => viewModel;

        public override void Update(TModel newModel)
        {
            base.Update(newModel);
            FSharpValueOption<TSub> sub = getSubModel(newModel);
            if (sub.IsNone) viewModel = null;
            else if (viewModel == null) viewModel = new ViewModel<Tuple<TModel, TSub>, TSubMsg>(Tuple.Create(newModel, sub.Value), dispatch, bindings);
            else viewModel.Update(Tuple.Create(newModel, sub.Value));
        }
    }

    /// <summary>The binding factories, in the shape the F# package gives C#.</summary>
    public static class Binding
    {
        private static FSharpFunc<string, Binding<M, Msg>> named<M, Msg>(Func<FSharpFunc<Msg, Unit>, Slot<M>> createSlot) =>
            FuncConvert.FromFunc<string, Binding<M, Msg>>(name => new Binding<M, Msg>(name, createSlot));

        private static FSharpValueOption<T> some<T>(T value) => FSharpValueOption<T>.NewValueSome(value);

        public static FSharpFunc<string, Binding<M, Msg>> oneWay<M, A, Msg>(FSharpFunc<M, A> get) =>
            named<M, Msg>(dispatch => new Slot<M>(m => get.Invoke(m)));

        public static FSharpFunc<string, Binding<M, Msg>> twoWay<M, A, Msg>(FSharpFunc<M, A> get, FSharpFunc<A, FSharpFunc<M, Msg>> set, FSharpOption<FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>> wrapDispatch = null) =>
            named<M, Msg>(dispatch => new Slot<M>(m => get.Invoke(m), (v, m) => dispatch.Invoke(set.Invoke((A)v).Invoke(m))));

        /// <summary>ValueNone reaches the view as null, and a null from the view arrives as ValueNone.</summary>
        public static FSharpFunc<string, Binding<M, Msg>> twoWayOpt<M, A, Msg>(FSharpFunc<M, FSharpValueOption<A>> get, FSharpFunc<FSharpValueOption<A>, FSharpFunc<M, Msg>> set, FSharpOption<FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>> wrapDispatch = null) =>
            named<M, Msg>(dispatch => new Slot<M>(
                m => get.Invoke(m) is var v && v.IsSome ? v.Value : null,
                (v, m) => dispatch.Invoke(set.Invoke(v == null ? FSharpValueOption<A>.ValueNone : some((A)v)).Invoke(m))));

        public static FSharpFunc<string, Binding<M, Msg>> cmd<M, Msg>(FSharpFunc<M, Msg> exec, FSharpOption<FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>> wrapDispatch = null) =>
            named<M, Msg>(dispatch => new CommandSlot<M, Msg>((p, m) => some(exec.Invoke(m)), dispatch));

        public static FSharpFunc<string, Binding<M, Msg>> cmdParam<M, Msg>(FSharpFunc<object, FSharpFunc<M, Msg>> exec, FSharpOption<FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>> wrapDispatch = null) =>
            named<M, Msg>(dispatch => new CommandSlot<M, Msg>((p, m) => some(exec.Invoke(p).Invoke(m)), dispatch));

        public static FSharpFunc<string, Binding<M, Msg>> cmdParamIf<M, Msg>(FSharpFunc<object, FSharpFunc<M, FSharpValueOption<Msg>>> exec, FSharpOption<object> uiTrigger = null, FSharpOption<FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>> wrapDispatch = null) =>
            named<M, Msg>(dispatch => new CommandSlot<M, Msg>((p, m) => exec.Invoke(p).Invoke(m), dispatch));

        public static FSharpFunc<string, Binding<M, Msg>> cmdParamIf<M, Msg>(FSharpFunc<object, FSharpFunc<M, FSharpOption<Msg>>> exec, FSharpOption<object> uiTrigger = null, FSharpOption<FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>> wrapDispatch = null) =>
            named<M, Msg>(dispatch => new CommandSlot<M, Msg>(
                (p, m) => exec.Invoke(p).Invoke(m) is FSharpOption<Msg> msg ? some(msg.Value) : FSharpValueOption<Msg>.ValueNone, dispatch));

        public static FSharpFunc<string, Binding<M, Msg>> subModelSeq<M, TSeq, Sub, Id, Msg>(FSharpFunc<M, TSeq> getSubModels, FSharpFunc<Sub, Id> getId, FSharpFunc<Unit, FSharpList<Binding<Tuple<M, Sub>, Msg>>> bindings)
            where TSeq : IEnumerable<Sub> =>
            named<M, Msg>(dispatch => new SubModelSeqSlot<M, Sub, Id, Msg>(m => getSubModels.Invoke(m), getId.Invoke, bindings.Invoke(null), dispatch));

        /// <summary>A sub-model with its own messages, which toMsg turns into the model's.</summary>
        public static FSharpFunc<string, Binding<M, Msg>> subModel<M, Sub, SubMsg, Msg>(FSharpFunc<M, Sub> getSubModel, FSharpFunc<SubMsg, Msg> toMsg, FSharpFunc<Unit, FSharpList<Binding<Tuple<M, Sub>, SubMsg>>> bindings) =>
            named<M, Msg>(dispatch => new SubModelOptSlot<M, Sub, SubMsg>(m => some(getSubModel.Invoke(m)), bindings.Invoke(null), FuncConvert.FromAction<SubMsg>(msg => dispatch.Invoke(toMsg.Invoke(msg)))));

        /// <summary>A sub-model that may be missing; the view sees null while it is.</summary>
        public static FSharpFunc<string, Binding<M, Msg>> subModelOpt<M, Sub, Msg>(FSharpFunc<M, FSharpValueOption<Sub>> getSubModel, FSharpFunc<Unit, FSharpList<Binding<Tuple<M, Sub>, Msg>>> bindings) =>
            named<M, Msg>(dispatch => new SubModelOptSlot<M, Sub, Msg>(getSubModel.Invoke, bindings.Invoke(null), dispatch));
    }

    /// <summary>The bindings of one model, by name: what the window's DataContext is.</summary>
    public sealed class ViewModel<TModel, TMsg> : INotifyPropertyChanged
    {
        private readonly Dictionary<string, Slot<TModel>> slots = new Dictionary<string, Slot<TModel>>();

        public ViewModel(TModel model, FSharpFunc<TMsg, Unit> dispatch, IEnumerable<Binding<TModel, TMsg>> bindings)
        {
            foreach (Binding<TModel, TMsg> binding in bindings)
                slots.Add(binding.Name, binding.CreateSlot(dispatch));
            Update(model);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<string> Names => slots.Keys;

        /// <summary>
        /// A value, a command (ICommand) or a sub-model list (a list of view-models) by the binding's
        /// name; setting it sets a two-way binding.
        /// </summary>
        public object this[string name]
        {
            get => slots[name].Value;
            set => slots[name].Set(value);
        }

        /// <summary>Executes the named command with the parameter, if it can execute.</summary>
        public bool Execute(string name, object parameter = null)
        {
            var command = (ICommand)this[name];
            if (!command.CanExecute(parameter)) return false;
            command.Execute(parameter);
            return true;
        }

        internal void Update(TModel model)
        {
            foreach (KeyValuePair<string, Slot<TModel>> slot in slots)
            {
                slot.Value.Update(model);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(slot.Key));
            }
        }
    }

    /// <summary>Settings of the Elmish.WPF loop.</summary>
    public sealed class ElmConfig
    {
        public bool LogConsole { get; set; }
        public static ElmConfig Default => new ElmConfig();
    }

    public static class Program
    {
        /// <summary>
        /// Runs the Elmish program with the window: the window's DataContext becomes the view-model
        /// of the program's bindings, refreshed on every new model; messages dispatched from other
        /// threads run on the application's dispatcher. Returns the application's exit code.
        /// </summary>
        public static int runWindowWithConfig<TModel, TMsg>(ElmConfig config, Window window, Program<Unit, TModel, TMsg, FSharpList<Binding<TModel, TMsg>>> program)
        {
            Application app = Application.Current ?? new Application();
            ViewModel<TModel, TMsg> viewModel = null;
            FSharpFunc<TModel, FSharpFunc<FSharpFunc<TMsg, Unit>, FSharpList<Binding<TModel, TMsg>>>> view = ProgramModule.view(program);
            FSharpFunc<TModel, FSharpFunc<FSharpFunc<TMsg, Unit>, Unit>> setState = FuncConvert.FromFunc<TModel, FSharpFunc<TMsg, Unit>, Unit>((model, dispatch) =>
            {
                if (viewModel == null)
                {
                    viewModel = new ViewModel<TModel, TMsg>(model, dispatch, view.Invoke(model).Invoke(dispatch));
                    window.DataContext = viewModel;
                }
                else viewModel.Update(model);
                return null;
            });
            FSharpFunc<FSharpFunc<TMsg, Unit>, FSharpFunc<TMsg, Unit>> syncDispatch = FuncConvert.FromFunc<FSharpFunc<TMsg, Unit>, FSharpFunc<TMsg, Unit>>(dispatch =>
                FuncConvert.FromAction<TMsg>(msg =>
                {
                    if (app.Dispatcher.CheckAccess()) dispatch.Invoke(msg);
                    else app.Dispatcher.BeginInvoke(() => dispatch.Invoke(msg));
                }));
            if (config.LogConsole) program = ProgramModule.withConsoleTrace(program);
            ProgramModule.runWith(null, ProgramModule.withSyncDispatch(syncDispatch, ProgramModule.withSetState(setState, program)));
            return app.Run(window);
        }
    }
}
