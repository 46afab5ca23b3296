// Replacement for the Futile 2D framework's FUnityParticleSystemNode (written from the game's calls).
using UnityEngine;

/// <summary>A node standing for a particle GameObject in the scene graph (the game places both).</summary>
public class FUnityParticleSystemNode : FNode {
    // Nothing is drawn, so the node needs nothing of the object.
    public FUnityParticleSystemNode(GameObject gameObject, bool shouldDuplicate) {
    }
}
