using System;
using UnityEngine;

// The start: builds the scene, then runs one typed command a line until the input ends or Quit.
Scene scene = new Scene();
Engine.Load(scene.Build);
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
    string said = scene.Run(line);
    if (said != "")
    {
        Console.WriteLine(said);
    }
}
if (Engine.quit)
{
    Console.WriteLine("quit");
}
