using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GTA;
using Xunit;

// The tests share the stand-in's world and the mod's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LosSantosHeists.Tests
{
    /// <summary>
    /// Runs the program as the host joins it: a fresh stand-in world in a working folder of its own,
    /// the scripts of both DLLs created by the example host, the player's input played through.
    /// </summary>
    public static class TestWorld
    {
        public static readonly Assembly[] ScriptAssemblies =
        {
            typeof(LanviTec.UI.Voltlab).Assembly,
            typeof(LosSantosHeists.Startup).Assembly,
        };

        /// <summary>A fresh world (nothing printed to the console) and a new empty working folder,
        /// where the mod keeps scripts\SaveData.ini and scripts\CharacterData.xml.</summary>
        public static string Fresh()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lsh-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            StandIn.Reset();
            StandIn.Output = null;
            return folder;
        }

        /// <summary>Creates the scripts, plays the input until it has ended and aborts every script,
        /// as the example host does; returns what was printed.</summary>
        public static List<string> Play(params string[] input)
        {
            ScriptHost.Host.Run(input, ScriptAssemblies);
            return StandIn.Lines;
        }
    }
}
