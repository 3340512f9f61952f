// The start: loads the scene, then runs frames and reads one command a line from standard input:
// screen | tap N | drag N M ... | type N TEXT (an input field, or a dropdown option) | wait N | quit. At the end of its input it quits.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        GameScene.Load();
        var screen = new PlayerScreen();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            switch (words[0])
            {
                case "screen":
                    screen.Read().ForEach(Console.WriteLine);
                    break;
                case "tap":
                    if (!screen.Tap(int.Parse(words[1])))
                        Console.WriteLine($"nothing to tap at {words[1]}");
                    break;
                case "drag":
                    screen.Drag(words.Skip(1).Select(int.Parse).ToList());
                    break;
                case "type":
                    if (!screen.Type(int.Parse(words[1]), string.Join(" ", words.Skip(2))))
                        Console.WriteLine($"no input field or dropdown option at {words[1]}");
                    break;
                case "wait":
                    for (int i = int.Parse(words[1]); i > 0 && !Engine.QuitRequested; i--)
                        Engine.RunFrame();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine($"unknown command: {words[0]}");
                    break;
            }
            Engine.RunFrame();
        }
        return 0;
    }
}
