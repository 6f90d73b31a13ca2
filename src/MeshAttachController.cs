/*
 * Moves the bones of a source skeleton onto a target skeleton by name. Start flattens both
 * hierarchies depth-first into lists, then for each target transform reparents the first source
 * transform with the same name under it. ScanMesh is a separate depth-first search that returns
 * the first transform with a given name, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshAttachController : MonoBehaviour {

    public Transform source;
    public Transform target;

    private List<Transform> sourceBones;
    private List<Transform> targetBones;

    /// <summary>
    /// Tests the node before its children and stops at the first subtree with a match, so with
    /// duplicate names the earliest in depth-first order wins.
    /// </summary>
    public Transform ScanMesh (Transform _src, string _name) {

        Transform meshRoot = null;

        if ( _src.gameObject.name.Equals ( _name ) ) {
            meshRoot = _src;

        } else if (_src.childCount > 0) {
            for (int i = 0; i < _src.childCount; i ++) {
                meshRoot = ScanMesh(_src.GetChild(i), _name);
                if (meshRoot != null)
                    break;
            }
        } 

        return meshRoot;
    }

    public void ParseSourceBones ( Transform _src ) {

        // Created lazily and never cleared, so a second call appends the tree again.
        if (sourceBones == null) {
            sourceBones = new List<Transform> ();
        }
        sourceBones.Add (_src);

        if (_src.childCount > 0) {
            for (int i = 0; i < _src.childCount; i ++) {
                ParseSourceBones (_src.GetChild (i));
            }
        }
    }

    public void ParseTargetBones ( Transform _src ) {
        if (targetBones == null) {
            targetBones = new List<Transform> ();
        }
        
        targetBones.Add (_src);
        
        if (_src.childCount > 0) {
            for (int i = 0; i < _src.childCount; i ++) {
                ParseTargetBones (_src.GetChild (i));
            }
        }
    }

	// Use this for initialization
	void Start () {
        // The roots themselves are in the lists, so a same-named root is matched too.
        ParseSourceBones (source);

        ParseTargetBones (target);

        // Combine the matching bone to target skeleton
        for (int i = 0; i < targetBones.Count; i ++) {
            for (int j = 0; j < sourceBones.Count; j ++) {
                Transform sBone = sourceBones[j];
                if ( sBone.gameObject.name.Equals ( targetBones[i].gameObject.name ) ) {
                    Debug.Log (sBone.gameObject.name);
                    // Reparenting changes the source tree, but both lists are already built, so
                    // the loop is unaffected.
                    sBone.parent = targetBones[i];
                    // Each target takes only its first match; a source bone matched by several
                    // targets ends under the last.
                    break;
                }
            }
        }
	}
}
