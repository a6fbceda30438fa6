/*
 * Component holding one public FootStepSoundType value, editable in the Inspector.
 */
using UnityEngine;
using RoboRyanTron.SearchableEnum;

namespace BigAmbitions.SoundSystem
{
    public class StepSound : MonoBehaviour
    {
        [SearchableEnum] public FootStepSoundType footStepSoundType;
    }
}
