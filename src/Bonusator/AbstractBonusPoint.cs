/*
 * Base for a collectible bonus placed in the level. Spawn records its position, marks it Waiting,
 * enables its collider and registers it with BonusSpawner under position.step. A trigger hit then
 * leads to one of two exits. The player's layer calls Used, which also runs the handler's action,
 * and a layer in the falling-cube mask calls DestroyOperation. Both exits act only from Waiting,
 * deregister the bonus, disable the collider and then call the subclass hook AfterUsed or
 * AfterDestroy.
 */
using UnityEngine;
using UE;
using AdvancedInspector;

namespace Bonusator
{
    public abstract class AbstractBonusPoint : MonoBehaviour
    {
        [ReadOnly]
        public Bonus info;

        public BonusState state;
        [System.NonSerialized]
        public RoundVector position;

        protected Collider collider = null;

        /// <summary>
        /// Looks up the Collider on first access and reuses it afterwards.
        /// </summary>
        protected Collider Collider
        {
            get
            {
                if (collider == null)
                    collider = GetComponent<Collider>();
                return collider;
            }

        }

        virtual public void Used()
        {
            // The Waiting check makes repeat calls do nothing, so a second trigger hit cannot
            // deregister twice or run the handler action again.
            if (state == BonusState.Waiting)
            {
                state = BonusState.Used;
                BonusSpawner.Instance.RemoveBonusPosition(position.step, this);
                Collider.enabled = false;

                if (info.handler != null)
                {
                    info.handler.action(info, false);
                }

                AfterUsed();
            }
        }

        virtual public void Spawn(RoundVector position)
        {
            this.position = position;
            state = BonusState.Waiting;
            Collider.enabled = true;
            BonusSpawner.Instance.AddBonusPosition(position.step, this);
            AfterSpawn();
        }

        virtual public void DestroyOperation()
        {
            if (state == BonusState.Waiting)
            {

                state = BonusState.Destroyed;
                Collider.enabled = false;
                BonusSpawner.Instance.RemoveBonusPosition(position.step, this);
                AfterDestroy();
            }
        }

        virtual public bool CanBeSpawned()
        {
            if (info.handler == null)
                return false;
            // Spawnable only when a handler exists, the handler allows it, and this GameObject is
            // currently inactive.
            return info.handler.CanBeSpawned() && !this.gameObject.activeSelf;
        }

        private void OnTriggerEnter(Collider other)
        {
            {
                // The player is matched by exact layer. Falling cubes are matched by mask bit:
                // layer 9 gives 1 << 9 = 512, which is ANDed with fallingCubeLayer.
                if (other.gameObject.layer == Level.Instance.player.layer)
                {
                    Used();
                }
                else
                if (((1 << other.gameObject.layer) & Level.Instance.settings.fallingCubeLayer) != 0)
                {
                    DestroyOperation();
                }
            }
        }

        protected abstract void AfterSpawn();
        protected abstract void AfterDestroy();
        protected abstract void AfterUsed();
    }
}
