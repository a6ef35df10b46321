/*
 * Tests the plugin against the stubs. Start clears the static state that tests share, rebuilds the
 * content and points the settings folder at a new temporary directory. It can also write a
 * settings file before adding the plugin, whose Awake runs at once. EnterCorruptMode then runs the
 * corrupt-mode entry hooks with the server flag on or off, and the checks read what the stubs
 * recorded: fired blasts, timed buffs, state machines, meter fields and the settings file.
 */
using System.IO;
using System.Linq;
using BepInEx;
using EntityStates;
using EntityStates.VoidSurvivor.CorruptMode;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Xunit;
using CorruptModeHooks = On.EntityStates.VoidSurvivor.CorruptMode.CorruptMode;
using Plugin = VoidFiendTweaks.VoidFiendTweaks;

// One class, so that the tests, which share the game's static state, run one after another.
public class VoidFiendTweaksTests
{
    private static Plugin Start(string settings = null)
    {
        // Clears hooks added by an earlier test's plugin; otherwise they would stay in the chain,
        // and entry would fire one blast per plugin created so far.
        CorruptModeHooks.OnEnter = null;
        // The fired list is static and would keep blasts from earlier tests.
        BlastAttack.fired.Clear();
        // Makes a fresh body, so buffs and state machines added by an earlier plugin are not
        // carried over.
        DLC1Content.Load();
        // Must be set before AddComponent, because the BaseUnityPlugin constructor builds the
        // settings path from Paths.ConfigPath.
        Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
        if (settings != null)
        {
            // Uses the same name the base constructor builds, the GUID plus ".cfg", so Bind reads
            // this file.
            File.WriteAllText(Path.Combine(Paths.ConfigPath, Plugin.PluginGUID + ".cfg"), settings);
        }
        return new GameObject().AddComponent<Plugin>();
    }

    private static void EnterCorruptMode(bool server)
    {
        // Off stands for a client; the client test expects no blast and no buff then.
        NetworkServer.active = server;
        new CorruptMode { gameObject = Plugin.fiendBodyPrefab }.OnEnter();
    }

    private static string FloodStateMachine()
    {
        return Addressables.LoadAssetAsync<SkillDef>("RoR2/DLC1/VoidSurvivor/ChargeMegaBlaster.asset").WaitForCompletion().activationStateMachineName;
    }

    [Fact]
    public void ServerEntryIntoCorruptModeFiresOneStunningBlastAndFourSpeedBuffs()
    {
        Start();
        EnterCorruptMode(true);

        BlastAttack blast = Assert.Single(BlastAttack.fired);
        // 12 is the body damage DLC1Content.Load sets, so the default explosion damage is 3.5
        // times that, or 42.
        Assert.Equal(12f * 3.5f, blast.baseDamage);
        Assert.Equal(18f, blast.radius);
        Assert.Equal(DamageType.Stun1s, blast.damageType);
        Assert.Equal(TeamIndex.Player, blast.teamIndex);
        Assert.Equal(EffectCatalog.FindEffectIndexFromPrefab(Plugin.blastImpactPrefab), blast.impactEffect);
        Assert.All(Plugin.fiendBody.timedBuffs, buff => Assert.Same(DLC1Content.Buffs.KillMoveSpeed, buff.buff));
        // The buffs are recorded in the order they are added, so the durations must come as 4, 3,
        // 2, 1 seconds.
        Assert.Equal(new[] { 4f, 3f, 2f, 1f }, Plugin.fiendBody.timedBuffs.Select(buff => buff.duration));
    }

    [Fact]
    public void ClientEntryIntoCorruptModeFiresNothing()
    {
        Start();
        EnterCorruptMode(false);

        Assert.Empty(BlastAttack.fired);
        Assert.Empty(Plugin.fiendBody.timedBuffs);
    }

    [Fact]
    public void FloodRunsOnItsOwnRightArmStateMachine()
    {
        Start();

        EntityStateMachine[] machines = Plugin.fiendBodyPrefab.GetComponent<NetworkStateMachine>().stateMachines;
        // Load gives the body only a "Weapon" machine, so exactly one "RightArm" machine here
        // means the plugin added it.
        EntityStateMachine rightArm = Assert.Single(machines, machine => machine.customName == "RightArm");
        Assert.Equal(typeof(Idle), rightArm.initialStateType.stateType);
        Assert.Equal(typeof(Idle), rightArm.mainStateType.stateType);
        Assert.Equal("RightArm", FloodStateMachine());
    }

    [Fact]
    public void MeterTakesTheConfiguredValues()
    {
        // One build rate sets both the in-combat and the out-of-combat rate. Damage taken maps to
        // corruptionForFullDamage and healing to corruptionForFullHeal.
        Start("[Corruption Meter Settings]\nVoid Item Influence = 1\nHealing Influence = -50\nCorruption Meter Build Rate = 5\n"
            + "Corruption Meter Decay Rate = -0.1\nCorruption Meter per Critical Strike = 4\nCorruption Meter per Damage Taken = 25\n");

        VoidSurvivorController meter = Plugin.controller;
        Assert.Equal(1f, meter.minimumCorruptionPerVoidItem);
        Assert.Equal(-50f, meter.corruptionForFullHeal);
        Assert.Equal(5f, meter.corruptionPerSecondInCombat);
        Assert.Equal(5f, meter.corruptionPerSecondOutOfCombat);
        Assert.Equal(-0.1f, meter.corruptionFractionPerSecondWhileCorrupted);
        Assert.Equal(4f, meter.corruptionPerCrit);
        Assert.Equal(25f, meter.corruptionForFullDamage);
    }

    [Fact]
    public void SettingsFileIsObeyedAndItsMissingKeysWrittenWithDefaults()
    {
        Plugin plugin = Start("[Flood Settings]\nUse Skills During Flood = false\n\n"
            + "[Corruption Entry Settings]\nExplosion Damage = 2\nEnable Movespeed Bonus = false\n");
        EnterCorruptMode(true);

        // With skills during Flood switched off, Flood stays on the body's "Weapon" machine.
        Assert.Equal("Weapon", FloodStateMachine());
        // Explosion Damage 2 against body damage 12 gives 24.
        Assert.Equal(12f * 2f, Assert.Single(BlastAttack.fired).baseDamage);
        Assert.Empty(Plugin.fiendBody.timedBuffs);
        string[] lines = File.ReadAllLines(plugin.Config.ConfigFilePath);
        // Eleven key lines in all. Three came from the file, so Bind appended the other eight with
        // their defaults.
        Assert.Equal(11, lines.Count(line => line.Contains(" = ")));
        // The default radius is written as "18", formatted with the invariant culture.
        Assert.Contains("Explosion Radius = 18", lines);
    }

    [Fact]
    public void ExplosionSwitchedOffFiresNoBlast()
    {
        Start("[Corruption Entry Settings]\nEnable Explosion = false\n");
        EnterCorruptMode(true);

        Assert.Empty(BlastAttack.fired);
        // Switching off the explosion leaves the four speed buffs in place.
        Assert.Equal(4, Plugin.fiendBody.timedBuffs.Count);
    }
}
