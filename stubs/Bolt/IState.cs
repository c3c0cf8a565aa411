// Stand-in for Bolt.IState (Photon Bolt): what every generated state interface offers besides its properties.
using System;
using UnityEngine;

namespace Bolt
{
    public interface IState
    {
        // Calls callback each time the property at path ("movement", "playerData[].ready", "scores[]") changes value.
        void AddCallback(string path, Action callback);

        // Binds a transform property to the Unity transform Bolt reads on the owner and moves on the other peers.
        void SetTransforms(NetworkTransform transform, Transform simulate);

        // The animator that the state's animator-bound properties drive.
        void SetAnimator(Animator animator);
    }
}
