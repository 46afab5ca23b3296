// Stand-in for the InGameLog on-screen log plug-in: a component that does nothing (the game only adds it).
using UnityEngine;

public class InGameLog : MonoBehaviour {
}
