/*
 * Decides whether two annotated synthetic events share a union case by comparing only their Tag
 * values, so payloads never affect the result.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Da
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class AnnotatedSyntheticEventModule
  {
    [CompilationArgumentCounts(new[]
    {
      1,
      1
    })]
    public static bool areSameEventType(AnnotatedSyntheticEvent event1, AnnotatedSyntheticEvent event2)
    {
      ValueTuple<AnnotatedSyntheticEvent, AnnotatedSyntheticEvent> args = new ValueTuple<AnnotatedSyntheticEvent, AnnotatedSyntheticEvent>(event1, event2);
      AnnotatedSyntheticEvent item = args.Item1;
      // Branches on the first event's tag, and each branch succeeds only when the second event
      // carries the identical tag: tag 3 against tag 3 gives true, and tag 3 against tag 4 gives
      // false.
      switch (item.Tag)
      {
        // Tag 0 arrives here and matches only a second event whose tag is also 0.
        default:
          return args.Item2.Tag == 0;
        case 1:
          return args.Item2.Tag == 1;
        case 2:
          return args.Item2.Tag == 2;
        case 3:
          return args.Item2.Tag == 3;
        case 4:
          return args.Item2.Tag == 4;
        case 5:
          return args.Item2.Tag == 5;
        case 6:
          return args.Item2.Tag == 6;
        case 7:
          return args.Item2.Tag == 7;
        case 8:
          return args.Item2.Tag == 8;
        case 9:
          return args.Item2.Tag == 9;
        case 10:
          return args.Item2.Tag == 10;
        case 11:
          return args.Item2.Tag == 11;
        case 12:
          return args.Item2.Tag == 12;
      }
    }
  }
}
