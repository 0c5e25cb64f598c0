using UnityEngine;

public class DestroyNumFragments : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Fragments remove themselves 1.2 seconds after they appear; nothing else needs to clean
        // them up.
        Destroy(this.gameObject, 1.2f);
	}
}
