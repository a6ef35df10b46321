// Does the host's part: loads the content, starts the plugin as BepInEx does, and enters the corrupt state.
using System;
using EntityStates.VoidSurvivor.CorruptMode;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Plugin = VoidFiendTweaks.VoidFiendTweaks;

// Registers the body, the Flood skill and the explosion prefab under their Addressables addresses,
// so it must run before the plugin is added.
DLC1Content.Load();
// AddComponent calls the plugin's Awake at once, and the base constructor has already built Config
// from the plugin's GUID.
Plugin plugin = new GameObject().AddComponent<Plugin>();
Console.WriteLine($"Settings file: {plugin.Config.ConfigFilePath}");

foreach (EntityStateMachine machine in Plugin.fiendBodyPrefab.GetComponent<NetworkStateMachine>().stateMachines)
{
    Console.WriteLine($"State machine {machine.customName}, main state {machine.mainStateType.stateType.Name}");
}
SkillDef flood = Addressables.LoadAssetAsync<SkillDef>("RoR2/DLC1/VoidSurvivor/ChargeMegaBlaster.asset").WaitForCompletion();
Console.WriteLine($"Flood runs on: {flood.activationStateMachineName}");

VoidSurvivorController meter = Plugin.controller;
Console.WriteLine($"Meter: void item {meter.minimumCorruptionPerVoidItem}, full heal {meter.corruptionForFullHeal}, full damage {meter.corruptionForFullDamage}, "
    + $"in combat {meter.corruptionPerSecondInCombat}/s, out of combat {meter.corruptionPerSecondOutOfCombat}/s, "
    + $"corrupted {meter.corruptionFractionPerSecondWhileCorrupted}/s, crit {meter.corruptionPerCrit}");

// With this flag off, entering the corrupt state fires no blast and adds no buff, as the client
// test shows.
NetworkServer.active = true;
// Runs the chain of hooks added to CorruptMode.OnEnter.
new CorruptMode { gameObject = Plugin.fiendBodyPrefab }.OnEnter();
foreach (BlastAttack blast in BlastAttack.fired)
{
    // The cast shows the catalog index; -1 means the prefab was not in EffectCatalog.
    Console.WriteLine($"Blast: damage {blast.baseDamage}, radius {blast.radius}, {blast.damageType}, team {blast.teamIndex}, effect index {(int)blast.impactEffect}");
}
foreach ((BuffDef buff, float duration) in Plugin.fiendBody.timedBuffs)
{
    Console.WriteLine($"Speed buff: {duration} s");
}
