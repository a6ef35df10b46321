/*
 * Declares the mod's settings in the plugin's BepInEx config file and exposes each one as a static
 * ConfigEntry that the rest of the mod reads. CreateConfig binds every entry under a section and
 * key with a default and a description. Until it runs, all the fields are null, so it has to be
 * called before any Value is read. The entries fall into three sections: flood, effects on
 * entering the corrupt state, and corruption meter rates.
 */
using System;
using BepInEx;
using BepInEx.Configuration;

namespace VoidFiendTweaks
{
    public static class PluginConfig
    {
        /// <summary>
        /// Static handles shared across the mod; each holds the value from the config file, or the
        /// default given in CreateConfig when the key is not yet there.
        /// </summary>
        public static ConfigEntry<bool> floodChanges;
        public static ConfigEntry<bool> corruptionExplode;
        public static ConfigEntry<float> explosionDamage;
        public static ConfigEntry<float> explosionRadius;
        public static ConfigEntry<bool> entryMovespeed;
        public static ConfigEntry<float> voidInfluenceValue;
        public static ConfigEntry<float> healInfluenceValue;
        public static ConfigEntry<float> corruptBuildRate;
        public static ConfigEntry<float> corruptDecayRate;
        public static ConfigEntry<float> meterPerCrit;
        public static ConfigEntry<float> damageInfluenceValue;

        /// <summary>
        /// Bind looks up a section and key in the plugin's config file, creating the entry with the
        /// given default and description when it is missing, and returns it.
        /// </summary>
        public static void CreateConfig(BaseUnityPlugin plugin)
        {
            floodChanges = plugin.Config.Bind<bool>(
                "Flood Settings",
                "Use Skills During Flood",
                true,
                "Enables the usage of Flood in conjunction with your other skills"
                );

            corruptionExplode = plugin.Config.Bind<bool>(
                "Corruption Entry Settings",
                "Enable Explosion",
                true,
                "On entering the corrupt state, release a stunning explosion around you"
                );

            // A coefficient rather than a flat amount: the explosion's base damage is the body's
            // damage times this value, so a body with 12 damage hits for 42 at the default 3.5.
            explosionDamage = plugin.Config.Bind<float>(
                "Corruption Entry Settings",
                "Explosion Damage",
                3.5f,
                "Damage coefficient of the explosion upon entering the corrupt state"
                );

            // Radius of the blast, applied with no falloff, so every target inside it takes the
            // full damage.
            explosionRadius = plugin.Config.Bind<float>(
                "Corruption Entry Settings",
                "Explosion Radius",
                18f,
                "Blast radius of the explosion upon entering the corrupt state"
                );

            entryMovespeed = plugin.Config.Bind<bool>(
                "Corruption Entry Settings",
                "Enable Movespeed Bonus",
                true,
                "Grant self a decaying 100% movespeed bonus for 4 seconds upon entering the corrupt state. This cannot be configured for now."
                );

            // The default here is 0 against the game's 2 named in the description, so out of the
            // box each void item adds nothing to the meter's minimum.
            voidInfluenceValue = plugin.Config.Bind<float>(
                "Corruption Meter Settings",
                "Void Item Influence",
                0f,
                "Flat amount by which each void item raises the minimum value of the corruption meter. The game's default is 2."
                );

            healInfluenceValue = plugin.Config.Bind<float>(
                "Corruption Meter Settings",
                "Healing Influence",
                0f,
                "Ratio by which healing reduces your void meter.\nThe game's default value is -100, meaning 1:1 scaling with the percentage of the HP bar healed."
                );

            corruptBuildRate = plugin.Config.Bind<float>(
                "Corruption Meter Settings",
                "Corruption Meter Build Rate",
                3f,
                "Flat value by which corruption meter increases per second while not in corrupt state."
                );

            // Kept negative like the game's own default, since it is a per-second fraction applied
            // while corrupted.
            corruptDecayRate = plugin.Config.Bind<float>(
                "Corruption Meter Settings",
                "Corruption Meter Decay Rate",
                -0.0888f,
                "Fraction at which corruption meter decays per second. The game's default is -0.0667"
                );

            meterPerCrit = plugin.Config.Bind<float>(
                "Corruption Meter Settings",
                "Corruption Meter per Critical Strike",
                2f,
                "Flat amount by which critical strikes increase the corruption meter"
                );

            // Uses the same percentage-of-HP scaling as healing influence, but with a positive
            // value because damage raises the meter.
            damageInfluenceValue = plugin.Config.Bind<float>(
                "Corruption Meter Settings",
                "Corruption Meter per Damage Taken",
                50f,
                "Ratio by which taking damage increases your void meter.\nSimilar to healing influence, this value is based on the percentage of the HP bar lost."
                );
        }
    }
}
