// The start program: does the host's part for the game's scripts. It builds the scenes, runs the frames and turns the
// commands typed on standard input (one a line) into the player's input.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Boot();
            string line;
            while ((line = Console.ReadLine()) != null && Commands.Run(line))
            {
            }
        }
    }
}
