// The library's example: plays the host's part for both licence dialogs (issue 4 fills it in).
System.Console.WriteLine("KeyLibrary example");
