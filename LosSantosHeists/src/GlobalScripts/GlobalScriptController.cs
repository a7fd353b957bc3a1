/*
 * Drives every global script from one game Script. Initialize fills a shared static list, putting
 * a single ProgressionHandler first whenever it creates the list, and then sets Initialized. Each
 * tick calls Run on every script in list order, and an abort calls Aborted on each before dropping
 * the list. Because the list and handler are static, other classes reach ProgressionHandler
 * through this class.
 */
using GTA;
using LosSantosHeists.Interfaces;
using System;
using System.Collections.Generic;

namespace LosSantosHeists.GlobalScripts
{
    public class GlobalScriptController : Script
    {
        public static List<IGlobalScript> _scripts;

        public static bool Initialized = false;

        public static ProgressionHandler ProgressionHandler;

        public static void Initialize(params IGlobalScript[] scripts)
        {
            if (_scripts == null)
            {
                _scripts = new List<IGlobalScript>();
                ProgressionHandler = new ProgressionHandler();
                _scripts.Add(ProgressionHandler);
            }
            _scripts?.AddRange(scripts);

            //This must be true for the scripts to start running.
            Initialized = true;
        }

        public GlobalScriptController()
        {
            Tick += OnTick;
            Aborted += OnAborted;
        }

        private void OnAborted(object sender, EventArgs e)
        {
            if (_scripts?.Count > 0)
            {
                foreach (var script in _scripts) script.Aborted();
                _scripts?.Clear();
            }
            // With _scripts null, OnTick's count check is false, so nothing runs until Initialize
            // builds a new list.
            _scripts = null;
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (!Initialized) return;

            if (_scripts?.Count > 0)
            {
                foreach (var script in _scripts)
                    script.Run();
            }
        }
    }
}
