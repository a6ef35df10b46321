/*
 * Runs once at plugin load and edits Void Fiend's body prefab, so bodies created from it
 * afterwards behave differently. Awake binds the config, loads the prefab, its controller and the
 * corrupted blast effect into static fields, then applies each enabled change. The loading has to
 * come first, because every change reads those fields. Two changes hook entry into the corrupt
 * state to add server-side effects, one gives the charged blaster skill its own networked state
 * machine, and the meter values are always copied from config onto the prefab's controller.
 */
using BepInEx;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using System.Linq;
using UnityEngine.AddressableAssets;
using EntityStates;
using EntityStates.VoidSurvivor.Weapon;
using EntityStates.VoidSurvivor.CorruptMode;
using UnityEngine.Networking;

namespace VoidFiendTweaks
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class VoidFiendTweaks : BaseUnityPlugin
    {
        /// <summary>
        /// Resolves to ExampleAuthor.VoidFiendTweaks, the string BepInEx identifies the plugin by.
        /// </summary>
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginAuthor = "ExampleAuthor";
        public const string PluginName = "VoidFiendTweaks";
        public const string PluginVersion = "0.9.2";

        public static GameObject fiendBodyPrefab;
        public static CharacterBody fiendBody;
        public static GameObject blastImpactPrefab;
        public static VoidSurvivorController controller;
        
        public void Awake()
        {
            PluginConfig.CreateConfig(this);
            LoadAssets();
            ImplementChanges();
        }

        private void LoadAssets()
        {
            // Load the Prefab and Body from the Asset System.
            fiendBodyPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidSurvivor/VoidSurvivorBody.prefab").WaitForCompletion();
            fiendBody = fiendBodyPrefab.GetComponent<CharacterBody>();
            blastImpactPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidSurvivor/VoidSurvivorMegaBlasterExplosionCorrupted.prefab").WaitForCompletion();
            // This is the prefab's component, so the fields MeterChanges writes change the
            // template rather than any body already in play.
            controller = fiendBodyPrefab.GetComponent<VoidSurvivorController>();
        }

        private void ImplementChanges()
        {
            // Each toggle is read only once here, so changing it while the game runs neither adds
            // nor removes a hook. MeterChanges runs whatever the toggles say.
            if (PluginConfig.floodChanges.Value)
            {
                FloodChanges();
            }
            if (PluginConfig.corruptionExplode.Value)
            {
                CorruptionExplosion();
            }
            if (PluginConfig.entryMovespeed.Value)
            {
                CorruptionMovespeed();
            }
            MeterChanges();
        }
        private void CorruptionMovespeed()
        {
            On.EntityStates.VoidSurvivor.CorruptMode.CorruptMode.OnEnter += (orig, self) =>
            {
                orig(self);
                if (NetworkServer.active)
                {
                    // Adds four timed stacks lasting 4, 3, 2 and 1 seconds, so one stack lapses
                    // each second: at 2.5 s two remain and after 4 s none, which gives the bonus
                    // its decay.
                    for (int i = 4; i > 0; i--)
                    {
                        self.characterBody.AddTimedBuff(DLC1Content.Buffs.KillMoveSpeed, i);
                    }
                }
            };
        }

        public static void FloodChanges()
        {
            SkillDef megaChargeDef = Addressables.LoadAssetAsync<SkillDef>("RoR2/DLC1/VoidSurvivor/ChargeMegaBlaster.asset").WaitForCompletion();

            // A second state machine named RightArm. Appending it to the NetworkStateMachine's
            // list is what networks its state changes, and Idle as both initial and main state
            // keeps it inactive until the skill fires.
            EntityStateMachine fiendMegaBlasterStateMachine = fiendBodyPrefab.AddComponent<EntityStateMachine>();
            fiendMegaBlasterStateMachine.customName = "RightArm";

            NetworkStateMachine fiendNetworkStateMachine = fiendBodyPrefab.GetComponent<NetworkStateMachine>();
            // Arrays have a fixed size, so Append and ToArray build a new array that replaces the
            // old one.
            fiendNetworkStateMachine.stateMachines = fiendNetworkStateMachine.stateMachines.Append(fiendMegaBlasterStateMachine).ToArray();

            SerializableEntityStateType idle = new SerializableEntityStateType(typeof(Idle));

            fiendMegaBlasterStateMachine.initialStateType = idle;
            fiendMegaBlasterStateMachine.mainStateType = idle;

            // Activating ChargeMegaBlaster now sets the state of this machine, so its charge runs
            // alongside skills on other machines instead of sharing one with them.
            megaChargeDef.activationStateMachineName = fiendMegaBlasterStateMachine.customName;
        }
        
        private void CorruptionExplosion()
        {
            On.EntityStates.VoidSurvivor.CorruptMode.CorruptMode.OnEnter += (orig, self) =>
            {
                orig(self);
                if (NetworkServer.active)
                {
                    BlastAttack blastAttack = new BlastAttack();
                    blastAttack.attacker = self.characterBody.gameObject;
                    // Damage follows the body's damage at the moment of entry; for example, 20 ×
                    // 3.5 gives 70.
                    blastAttack.baseDamage = self.characterBody.damage * PluginConfig.explosionDamage.Value;
                    blastAttack.procCoefficient = 1f;
                    blastAttack.crit = self.RollCrit();
                    blastAttack.bonusForce = new Vector3(0f, 800f, 0f);
                    blastAttack.damageType = DamageType.Stun1s;
                    blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                    blastAttack.radius = PluginConfig.explosionRadius.Value;
                    blastAttack.position = self.transform.position;
                    blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                    blastAttack.impactEffect = EffectCatalog.FindEffectIndexFromPrefab(blastImpactPrefab);
                    blastAttack.teamIndex = self.teamComponent.teamIndex;
                    blastAttack.Fire();
                }
            };
        }

        private void HealInfluence()
        {
            controller.corruptionForFullHeal = PluginConfig.healInfluenceValue.Value;
        }
        private void VoidInfluence()
        {
            controller.minimumCorruptionPerVoidItem = PluginConfig.voidInfluenceValue.Value;
        }

        /// <summary>
        /// Copies every meter setting onto the prefab's controller. The single build rate feeds
        /// both in-combat and out-of-combat gain, so at the default of 3 the meter rises 3 per
        /// second either way.
        /// </summary>
        private void MeterChanges()
        {
            controller.corruptionForFullHeal = PluginConfig.healInfluenceValue.Value;
            controller.minimumCorruptionPerVoidItem = PluginConfig.voidInfluenceValue.Value;
            controller.corruptionPerSecondInCombat = PluginConfig.corruptBuildRate.Value;
            controller.corruptionPerSecondOutOfCombat = PluginConfig.corruptBuildRate.Value;
            controller.corruptionFractionPerSecondWhileCorrupted = PluginConfig.corruptDecayRate.Value;
            controller.corruptionPerCrit = PluginConfig.meterPerCrit.Value;
            controller.corruptionForFullDamage = PluginConfig.damageInfluenceValue.Value;
        }
    }
}
