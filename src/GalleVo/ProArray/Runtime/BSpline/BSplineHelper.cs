/*
 * Converts a list of ProArrayEntity components into PlayableNode values, one per entity, in list
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalleVo.ProArray.Runtime.BSpline
{
    public partial class BSplineHelper
    {
        public static PlayableNode[] FromNodeTransforms(List<ProArrayEntity> target)
        {
            PlayableNode[] result = new PlayableNode[target.Count];
            for (var i = 0; i < target.Count; i++)
            {
                // Position is the world-space one, while rotation is the transform's local
                // rotation.
                result[i] = new PlayableNode(target[i].transform.position, target[i].transform.localRotation);
            }
            return result;
        }
    }
}
