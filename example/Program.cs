// The host's part of a Unity scene: one GameObject with Test2 on it, and the engine stand-in's frame loop
// reading typed input from standard input.
using UnityEngine;

new GameObject("Test2").AddComponent<Test2>();
FrameLoop.Run(System.Console.In);
