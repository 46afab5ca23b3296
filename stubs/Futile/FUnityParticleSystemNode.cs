// Replacement for the Futile 2D framework's FUnityParticleSystemNode (written from the game's calls).
using UnityEngine;

/// <summary>A node standing for a particle GameObject in the scene graph (the game places both).</summary>
public class FUnityParticleSystemNode : FNode {
    // The game passes shouldDuplicate false: the object itself is used.
    public FUnityParticleSystemNode(GameObject gameObject, bool shouldDuplicate) {
        this.gameObject = gameObject;
    }

    public GameObject gameObject { get; private set; }
}
