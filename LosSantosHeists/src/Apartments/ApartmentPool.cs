/*
 * Updates each apartment in a shared static pool on every game tick, and when the script is
 * aborted it disposes them all and sets the pool to null. The pool and the player's current
 * apartment are both static, so any script can reach them.
 */
using System.Collections.Generic;
using GTA;

namespace LosSantosHeists.Apartments
{
    public class ApartmentPool : Script
    {
        public ApartmentPool()
        {
            Tick += OnTick;
            Aborted += OnAborted;
        }

        public static IApartment CurrentPlayersApartment { get; set; }

        public static List<IApartment> _pool { get; set; }

        private void OnAborted(object sender, System.EventArgs e)
        {
            CleanUp();
        }

        private void OnTick(object sender, System.EventArgs e)
        {
            Update();
        }

        private void Update()
        {
            // A null pool makes this comparison false, so the loop is skipped.
            if (_pool?.Count > 0)
                foreach (var apartment in _pool)
                    apartment.Update();
        }

        private void CleanUp()
        {
            if (_pool?.Count > 0)
            {
                foreach (var apartment in _pool)
                    apartment.Dispose();

                _pool?.Clear();
            }

            _pool = null;
            System.GC.SuppressFinalize(this);
        }
    }
}
