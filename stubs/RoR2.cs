// Stand-in for Risk of Rain 2: the game's code, the Void Fiend's content, and the MonoMod hook On.*.CorruptMode.OnEnter.
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using CorruptModeHooks = On.EntityStates.VoidSurvivor.CorruptMode.CorruptMode;

namespace RoR2
{
    public enum TeamIndex
    {
        Neutral,
        Player
    }

    public enum DamageType
    {
        Generic,
        Stun1s
    }

    public enum AttackerFiltering
    {
        NeverHitSelf
    }

    public enum EffectIndex
    {
        Invalid = -1
    }

    public class BuffDef
    {
    }

    public class CharacterBody : MonoBehaviour
    {
        public float damage;
        public float crit;
        public List<(BuffDef buff, float duration)> timedBuffs = new List<(BuffDef buff, float duration)>();

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            // Only records the pair; the game's body gains the buff and removes it when the
            // duration runs out.
            timedBuffs.Add((buffDef, duration));
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class VoidSurvivorController : MonoBehaviour
    {
        public float minimumCorruptionPerVoidItem;
        public float corruptionForFullHeal;
        public float corruptionForFullDamage;
        public float corruptionPerSecondInCombat;
        public float corruptionPerSecondOutOfCombat;
        public float corruptionFractionPerSecondWhileCorrupted;
        public float corruptionPerCrit;
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
    }

    public class NetworkStateMachine : MonoBehaviour
    {
        public EntityStateMachine[] stateMachines;
    }

    public static class EffectCatalog
    {
        public static GameObject[] effectPrefabs = new GameObject[0];

        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab)
        {
            return (EffectIndex)Array.IndexOf(effectPrefabs, prefab);
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel
        {
            None
        }

        // Fired attacks are kept here instead of hitting anything.
        public static List<BlastAttack> fired = new List<BlastAttack>();

        public GameObject attacker;
        public float baseDamage;
        public float procCoefficient;
        public bool crit;
        public Vector3 bonusForce;
        public DamageType damageType;
        public FalloffModel falloffModel;
        public float radius;
        public Vector3 position;
        public AttackerFiltering attackerFiltering;
        public EffectIndex impactEffect = EffectIndex.Invalid;
        public TeamIndex teamIndex;

        public void Fire()
        {
            // Returns nothing here, while the game's Fire returns a result describing the hits.
            fired.Add(this);
        }
    }

    public static class DLC1Content
    {
        public static class Buffs
        {
            public static BuffDef KillMoveSpeed = new BuffDef();
        }

        /// <summary>
        /// Builds a small body by hand in place of the game's prefab: one state machine, and a
        /// meter whose values all stay zero. Each call makes new objects, so a plugin added
        /// afterwards starts from a fresh body.
        /// </summary>
        public static void Load()
        {
            GameObject body = new GameObject();
            body.AddComponent<CharacterBody>().damage = 12f;
            body.AddComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            body.AddComponent<VoidSurvivorController>();
            EntityStateMachine weapon = body.AddComponent<EntityStateMachine>();
            weapon.customName = "Weapon";
            weapon.mainStateType = new SerializableEntityStateType(typeof(Idle));
            body.AddComponent<NetworkStateMachine>().stateMachines = new[] { weapon };

            GameObject explosion = new GameObject();
            EffectCatalog.effectPrefabs = new[] { explosion };

            Addressables.assets["RoR2/DLC1/VoidSurvivor/VoidSurvivorBody.prefab"] = body;
            Addressables.assets["RoR2/DLC1/VoidSurvivor/ChargeMegaBlaster.asset"] = new SkillDef { activationStateMachineName = "Weapon" };
            Addressables.assets["RoR2/DLC1/VoidSurvivor/VoidSurvivorMegaBlasterExplosionCorrupted.prefab"] = explosion;
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef
    {
        public string activationStateMachineName;
    }
}

namespace EntityStates
{
    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }
    }

    public class EntityState
    {
        private static readonly System.Random random = new System.Random();

        public GameObject gameObject;

        public CharacterBody characterBody => gameObject.GetComponent<CharacterBody>();
        public TeamComponent teamComponent => gameObject.GetComponent<TeamComponent>();
        public Transform transform => gameObject.transform;

        public bool RollCrit()
        {
            // Makes one roll against crit as a percentage; the game's roll also counts luck from
            // the body's master.
            return random.NextDouble() * 100 < characterBody.crit;
        }
    }

    public class Idle : EntityState
    {
    }
}

namespace EntityStates.VoidSurvivor.Weapon
{
    public class ChargeMegaBlaster : EntityState
    {
    }
}

namespace EntityStates.VoidSurvivor.CorruptMode
{
    public class CorruptMode : EntityState
    {
        // Runs each added hook with an orig that runs the hook added before it; the first one's orig is the game's own.
        public void OnEnter()
        {
            // The game's own enter step does nothing here.
            CorruptModeHooks.orig_OnEnter orig = self => { };
            if (CorruptModeHooks.OnEnter != null)
            {
                foreach (CorruptModeHooks.hook_OnEnter hook in CorruptModeHooks.OnEnter.GetInvocationList())
                {
                    CorruptModeHooks.orig_OnEnter inner = orig;
                    orig = self => hook(inner, self);
                }
            }
            orig(this);
        }
    }
}

namespace On.EntityStates.VoidSurvivor.CorruptMode
{
    public static class CorruptMode
    {
        public delegate void orig_OnEnter(global::EntityStates.VoidSurvivor.CorruptMode.CorruptMode self);

        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.VoidSurvivor.CorruptMode.CorruptMode self);

        public static hook_OnEnter OnEnter;
    }
}
