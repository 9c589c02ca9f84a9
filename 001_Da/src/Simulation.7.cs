/*
 * Declares a value-type pointer into a DiffSimulation, made of an optional index and a data date.
 * It also declares two enums used by the simulation: an interval status and a set of combinable
 * sample drivers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Da
{
  public static partial class Simulation
  {
    /// <summary>
    /// Two pointers are equal only when simulation, idx and dataDate all match. idx may be
    /// ValueNone, and that case takes part in equality and hashing like any other value.
    /// </summary>
    [Serializable]
    [Struct]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public struct SimulationPtr : IEquatable<SimulationPtr>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal DiffSimulation _simulation;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpValueOption<int> _idx;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _dataDate;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public DiffSimulation simulation
      {
        get
        {
          return _simulation;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public FSharpValueOption<int> idx
      {
        get
        {
          return _idx;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int dataDate
      {
        get
        {
          return _dataDate;
        }
      }

      /// <summary>
      /// Internal duplicates of the three public properties, returning the same fields.
      /// </summary>
      internal DiffSimulation bmd => _simulation;
      internal FSharpValueOption<int> bme => _idx;
      internal int bmf => _dataDate;

      public SimulationPtr(DiffSimulation simulation, FSharpValueOption<int> idx, int dataDate)
      {
        _simulation = simulation;
        _idx = idx;
        _dataDate = dataDate;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SimulationPtr, string>, Unit, string, string, SimulationPtr>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Folds dataDate, then idx, then simulation into one value. Each step adds the constant
      /// -1640531527, the field's hash and the running value shifted left 6 and right 2. Example:
      /// the first step starts from 0, so it yields -1640531527 + dataDate.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        int hashValue = 0;
        hashValue = -1640531527 + (_dataDate + ((hashValue << 6) + (hashValue >> 2)));
        FSharpValueOption<int> index = _idx;
        hashValue = -1640531527 + (index.GetHashCode(comp) + ((hashValue << 6) + (hashValue >> 2)));
        hashValue = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _simulation) + ((hashValue << 6) + (hashValue >> 2)));
        return hashValue;
      }

      public override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares simulation first and stops at the first mismatch, so idx and dataDate are
      /// compared only after the simulations already match under comp.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SimulationPtr>(obj))
        {
          return false;
        }

        SimulationPtr other = (SimulationPtr)obj;
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _simulation, other._simulation))
        {
          FSharpValueOption<int> index = _idx;
          FSharpValueOption<int> otherIndex = other._idx;
          if (index.Equals(otherIndex, comp))
          {
            return _dataDate == other._dataDate;
          }

          return false;
        }

        return false;
      }

      /// <summary>
      /// Uses the same field order as the comparer overload, applying F# generic equality to the
      /// simulation and idx.
      /// </summary>
      public bool Equals(SimulationPtr obj)
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_simulation, obj._simulation))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_idx, obj._idx))
          {
            return _dataDate == obj._dataDate;
          }

          return false;
        }

        return false;
      }

      public override bool Equals(object obj)
      {
        if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SimulationPtr>(obj))
        {
          return false;
        }

        return Equals((SimulationPtr)obj);
      }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public enum IntervalStatus
    {
      /// <summary>
      /// Inactive has value 0, and Gone shares it, so the two names are one value and cannot be
      /// told apart at run time.
      /// </summary>
      Inactive,
      Executing,
      Postponing,
      Stalling,
      /// <summary>The timeline's name for Inactive: the activity has left the interval.</summary>
      Gone = Inactive
    }

    [Serializable]
    [Flags]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal enum SampleDriver
    {
      NoDriver = 0,
      PeriodFinish = 1,
      ActualStart = 2,
      ActualFinish = 4,
      SyntheticEvent = 8,
      CriticalOvertake = 0x10,
      StartJump = 0x20,
      FinishJump = 0x40,
      IsShiftingChange = 0x80,
      FutureRemStart = 0x100,
      PotentialProgressStall = 0x200
    }
  }
}
