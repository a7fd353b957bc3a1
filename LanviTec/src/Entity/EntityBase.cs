/*
 * Loads a game model given a ped hash, a vehicle hash, a raw integer or a name string, and all
 * four overloads share the same body. Each one requests the model and, if the model is valid and
 * in the game's archive, waits until it is loaded before returning it. Otherwise the model is
 * released and returned unloaded, so callers get a Model back either way.
 */
using GTA;
using GTA.Native;

namespace LanviTec.Entity
{
    public abstract class EntityBase
    {
        public static Model RequestModel(PedHash Name)
        {
            var model = new Model(Name);
            // 250 is the wait passed to Request; the loop below then confirms the load.
            model.Request(250);
            // Script.Wait yields this script for 50 ms per check, so this must run on a script
            // thread, and it keeps polling until the model is loaded.
            if (model.IsInCdImage && model.IsValid)
            {
                while (!model.IsLoaded) Script.Wait(50);
                return model;
            }
            else
            {
                // A model that is invalid or not in the archive is returned without being loaded,
                // and the caller decides whether to spawn with it.
                model.MarkAsNoLongerNeeded();
                return model;
            }
        }
        public static Model RequestModel(VehicleHash Name)
        {
            var model = new Model(Name);
            model.Request(250);
            if (model.IsInCdImage && model.IsValid)
            {
                while (!model.IsLoaded) Script.Wait(50);
                return model;
            }
            else
            {
                model.MarkAsNoLongerNeeded();
                return model;
            }
        }

        public static Model RequestModel(int Name)
        {
            var model = new Model(Name);
            model.Request(250);
            if (model.IsInCdImage && model.IsValid)
            {
                while (!model.IsLoaded) Script.Wait(50);
                return model;
            }
            else
            {
                model.MarkAsNoLongerNeeded();
                return model;
            }
        }
        public static Model RequestModel(string Name)
        {
            var model = new Model(Name);
            model.Request(250);
            if (model.IsInCdImage && model.IsValid)
            {
                while (!model.IsLoaded) Script.Wait(50);
                return model;
            }
            else
            {
                model.MarkAsNoLongerNeeded();
                return model;
            }
        }
    }
}
