// Runs the batch job on a vertex file and a bone file, then prints the out file it wrote.
// Usage: BatchWeights <vertfile> <bonefile> <outfile>
using System;
using System.IO;
using AutoweightClassLib;

new AWCore(args[0], args[1], args[2]);
Console.Write(File.ReadAllText(args[2]));
