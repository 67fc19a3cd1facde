/*
 * Stores vertical offsets per animation state in a MatchOffset database and serves them by state
 * hash. getOffset lazily loads all records into a dictionary and returns 0 for unknown states.
 * getWaitingPosition runs once the static waiting fields describe a pending match. It measures the
 * limb's collision points against the bone's rounded height, stores the result as that state's
 * offset, and clears the pending state.
 */
using UnityEngine;
using Beldera.JSONBase;
using System;
using System.Collections.Generic;

public class MatcherOffsetCache
{
    private static Dictionary<int, MatchOffset> data;
    private static Database<MatchOffset> db; 

    public static MatchOffset waiting;
    public static int waitingHash;

    public static string waitingMatch = string.Empty;
    public static bool waitingForResolve = false;

    private static void init()
    {
        db = JSONBaseManager.getDatabase<MatchOffset>();
        data = new Dictionary<int, MatchOffset>();
        foreach (var item in db.data)
        {
            // Add throws if two records share a stateHash.
            data.Add(item.Value.stateHash, item.Value);
        }
    }

    /// <summary>
    /// The match argument is unused; lookup is by state hash alone.
    /// </summary>
    public static float getOffset(int stateHash, string match)
    {
        if (data == null)
            init();
        if (data.ContainsKey(stateHash))
            return data[stateHash].offset;
        return 0f;
    }

    public static void getWaitingPosition()
    {
        if (waitingForResolve)
        {
            PointCollisionController.Point[] pt = Singleton<Level, DestroyOnLoad>.Instance.Mc.controller.parts;

            String[] v = waitingMatch.Split(';');

            PointCollisionController.IKGoal bone_t = PointCollisionController.IKConverter.stringToIKGoal(v[0]);
            HumanBodyBones bone_b = PointCollisionController.IKConverter.toBodyBone(bone_t);

            Transform bone = Singleton<Level, DestroyOnLoad>.Instance.Mc.animator.GetBoneTransform(bone_b);

            // Example: bone y 2.3 rounds to 2, so floor starts at 2; points at 1.9 and 2.1 lower
            // it to 1.9, storing 2 - 1.9 = 0.1. With no point below 2 it stores 0.
            float offset = bone.position.y - Mathf.Round(bone.position.y);
            float floor = bone.position.y - offset;
            Transform fc = bone;

            foreach (var item in pt)
            {
                if (item.ik == bone_t)
                {
                    floor = Mathf.Min(floor, item.point.transform.position.y);
                    if (floor == item.point.transform.position.y)
                        fc = item.point;
                }
            }

            floor = bone.position.y - offset - floor;

            // Saving relies on db being set by an earlier init, which getOffset performs.
            if (waiting != null)
            {
                waiting.match = waitingMatch;
                waiting.offset = floor;
                db.save();
            }
            else
            {
                var m = new MatchOffset();
                m.offset = floor;
                m.stateHash = waitingHash;
                m.match = waitingMatch;
                m.state = Singleton<AnimatorStateSniffer, DestroyOnLoad>.Instance.hash2name[waitingHash];
                db.add(m);
                db.save();
                // Rebuilds the dictionary so getOffset sees the new record.
                init();
            }

            waitingMatch = string.Empty;
            waiting = null;
            waitingForResolve = false;
        }
    }
}
