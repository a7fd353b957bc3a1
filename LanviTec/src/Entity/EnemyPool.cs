/*
 * Holds a list of EnemyPed objects. On each Update it removes the blips of newly dead members and
 * spreads alert status across the group. When one member sees or fights the player, it raises a
 * shared flag, and from then on every Update marks all members as alerted. Clear disposes the
 * members and resets both the flag and the dead count.
 */
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;

namespace LanviTec.Entity
{
    public class EnemyPool
    {
        public bool IsGroupAlerted { get; set; }
        public bool IsGroupAllDead
        {
            get
            {
                // An empty pool counts as all dead, because All returns true when there are no
                // elements.
                return _pool.All(p => p.IsDead);
            }
        }
        public int Count { get { return _pool.Count; } }
        public int DeadCount { get; private set; }
        private List<EnemyPed> _pool = new List<EnemyPed>();

        /// <summary>
        /// Returns the live list, so adding or removing through it changes the pool itself.
        /// </summary>
        public List<EnemyPed> ToList()
        {
            return _pool;
        }

        public void Update()
        {
            if (_pool.Count > 0)
            {
                // Loops over a copy, so the pool's list can change without breaking the
                // enumeration.
                foreach (EnemyPed x in _pool.ToList())
                {
                    // A dead member is counted only while it still has a blip. Setting the blip to
                    // null below stops it from being counted twice, and a member that never had a
                    // blip is never counted.
                    if (x.Blip != null)
                    {
                        if (x.IsDead)
                        {
                            DeadCount += 1;
                            x.Blip?.Delete();
                            x.Blip = null;
                        }
                    }
                    // Members checked before the flag was raised in this pass are only marked
                    // alerted on the next Update.
                    if (IsGroupAlerted) { x.IsAlerted = true; }
                    // Fires on a clear line of sight to the player, combat against the player, or
                    // an alertness value of 1 or 3.
                    if (Function.Call<bool>(GTA.Native.Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT, x.Handle, Game.Player.Character) || x.Handle.IsInCombatAgainst(Game.Player.Character) || Function.Call<int>(GTA.Native.Hash.GET_PED_ALERTNESS, x.Handle) == 1 || Function.Call<int>(GTA.Native.Hash.GET_PED_ALERTNESS, x.Handle) == 3)
                    {
                        /* Allow other enemies to be instantly alerted*/
                        x.IsAlerted = true;
                        IsGroupAlerted = true;
                    }
                }
            }
        }
        public void Add(EnemyPed enemyPed)
        {
            _pool.Add(enemyPed);
        }
        public void AddRange(params EnemyPed[] enemyPeds)
        {
            foreach (EnemyPed x in enemyPeds)
            {
                _pool.Add(x);
            }
        }
        public void Remove(EnemyPed enemyPed)
        {
            _pool.Remove(enemyPed);
        }
        /// <summary>
        /// Disposes every member and empties the list, so the pool can be updated again afterwards.
        /// </summary>
        public void Clear()
        {
            if (_pool.Count > 0)
            {
                foreach (EnemyPed x in _pool.ToList())
                {
                    x.Dispose();
                }
            }
            _pool.Clear();
            IsGroupAlerted = false;
            DeadCount = 0;
        }
    }
}
