/*
 * Records each level-up choice as one JSON line, together with a snapshot of every weapon's live
 * stats at the moment of the choice. Both public log methods build anonymous objects with
 * snake_case keys, run the inventory through SnapshotInventory, and pass the result to
 * AppendJsonLine. AppendJsonLine serializes the object with Json.NET and appends it to the file.
 * No file handle stays open between calls, so each entry opens, writes and closes the file on its
 * own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Appends one JSON object per line to a file under the persistent data path that is never
/// truncated. A write failure is logged and never thrown.
/// </summary>
public sealed class UpgradeLogger
{
    /// <summary>
    /// Set once at construction, and every instance uses the same file name, so all loggers write
    /// to one shared log.
    /// </summary>
    private readonly string _path;

    public UpgradeLogger()
    {
        // persistentDataPath is Unity's per-application writable folder, so the log survives
        // between runs.
        _path = Path.Combine(Application.persistentDataPath, "ChosenUpgrades.jsonl");
    }

    // For “New Weapon” chosen
    public void LogNewWeaponSelection(
        int playerLevel,
        IReadOnlyList<WeaponController> inventory,
        WeaponGA.WeaponConfig chosen)
    {
        // The "o" format gives a round-trip ISO 8601 UTC string, so entries read the same in any
        // time zone. The chosen config is serialized whole by Json.NET.
        var entry = new
        {
            timestamp = DateTime.UtcNow.ToString("o"),
            player_level = playerLevel,
            selection = new
            {
                type = "new_weapon",
                config = chosen
            },
            inventory_snapshot = SnapshotInventory(inventory)
        };

        AppendJsonLine(entry);
    }

    // For “Upgrade” chosen
    public void LogUpgradeSelection(
        int playerLevel,
        IReadOnlyList<WeaponController> inventory,
        UpgradeOffer offer)
    {
        // Declared as object because the numeric and enum selections are anonymous types with
        // different shapes.
        object picked;
        // Any offer type other than PercentNumeric takes the enum-flip branch.
        if (offer.Type == UpgradeType.PercentNumeric)
        {
            // proposed_new_value is the clamped preview from the composer, which can differ from
            // what UpgradeApplier actually writes.
            picked = new
            {
                kind = "upgrade_numeric",
                stat = offer.Stat.ToString(),
                percent_delta = offer.PercentDelta,
                proposed_new_value = offer.ProposedNewValue,
                target_instance_id = offer.TargetInstanceId
            };
        }
        else
        {
            // The category decides which old and new values are logged. An offer that is none of
            // the three flip kinds is logged as "Unknown".
            string cat = offer.Category.ToString();
            string oldVal =
                offer.IsElementFlip ? offer.OldElement.ToString()
              : offer.IsSpreadFlip ? offer.OldSpread.ToString()
              : offer.IsPatternFlip? offer.OldPattern.ToString()
              : "Unknown";
            string newVal =
                offer.IsElementFlip ? offer.NewElement.ToString()
              : offer.IsSpreadFlip ? offer.NewSpread.ToString()
              : offer.IsPatternFlip? offer.NewPattern.ToString()
              : "Unknown";

            picked = new
            {
                kind = "upgrade_enum",
                category = cat,
                old_value = oldVal,
                new_value = newVal,
                target_instance_id = offer.TargetInstanceId
            };
        }

        var entry = new
        {
            timestamp = DateTime.UtcNow.ToString("o"),
            player_level = playerLevel,
            selection = picked,
            inventory_snapshot = SnapshotInventory(inventory)
        };

        AppendJsonLine(entry);
    }

    // Build a compact inventory snapshot
    private static List<object> SnapshotInventory(IReadOnlyList<WeaponController> weapons)
    {
        var list = new List<object>();
        // A null inventory yields an empty array in the JSON rather than a null field.
        if (weapons == null) return list;

        foreach (var wc in weapons)
        {
            // Ranged is checked first, and a weapon with neither behaviour is left out, so the
            // snapshot can hold fewer entries than the inventory.
            var ranged = wc.GetComponent<RangedWeaponBehavior>();
            var melee  = wc.GetComponent<MeleeWeaponBehavior>();

            if (ranged != null)
            {
                // Every ranged parameter group is written whatever the spread mode, so groups for
                // inactive modes show their stored values.
                list.Add(new
                {
                    instance_id = wc.GetInstanceID(),
                    mode = "Ranged",
                    element = ranged.Element.ToString(),
                    damage = ranged.Damage,
                    cooldown = ranged.CooldownSeconds,
                    range = ranged.Range,
                    knockback = ranged.Knockback,
                    spread = ranged.SpreadMode.ToString(),
                    shotgun = new
                    {
                        pellet_count = ranged.PelletCount,
                        cone_angle_deg = ranged.ConeAngleDeg
                    },
                    sin_wave = new
                    {
                        sin_amplitude = ranged.SinAmplitude,
                        sin_frequency = ranged.SinFrequency
                    },
                    l_shape = new
                    {
                        l_corner_angle_deg = ranged.LCornerAngleDeg,
                        l_leg_ratio = ranged.LLegLengthRatio,
                        l_turn_smoothness = ranged.LTurnSmoothness,
                        l_turn_direction = ranged.LTurnDirection.ToString()
                    }
                });
            }
            else if (melee != null)
            {
                // Arc and thrust values are both recorded regardless of the current pattern.
                list.Add(new
                {
                    instance_id = wc.GetInstanceID(),
                    mode = "Melee",
                    element = melee.Element.ToString(),
                    damage = melee.Damage,
                    cooldown = melee.CooldownSeconds,
                    range = melee.Range,
                    knockback = melee.Knockback,
                    pattern = melee.Pattern.ToString(),
                    arc = new
                    {
                        arc_degrees = melee.ArcDegrees
                    },
                    thrust = new
                    {
                        thrust_distance = melee.ThrustDistance
                    }
                });
            }
        }

        return list;
    }

    private void AppendJsonLine(object obj)
    {
        try
        {
            // Serialization sits inside the try, so a serializer exception is also caught and only
            // logged.
            string json = JsonConvert.SerializeObject(obj);
            // Lines are separated with "\n" on every platform, so each line is one record.
            File.AppendAllText(_path, json + "\n");
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, not the stack trace, and the entry is lost.
            Debug.LogWarning("[UpgradeLogger] Failed to append log: " + ex.Message);
        }
    }
}
