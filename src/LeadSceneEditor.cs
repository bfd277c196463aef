/*
 * Sets `typeID` to -1 on every `LevelGroupRecord` found on a direct child of the scene's `Records`
 * object; there must be one, or the loop throws.
 */
using UnityEngine;

public class LeadSceneEditor
{
    public void Alter(GameObject scene)
    {
        Transform records = scene.transform.Find("Records");
        foreach (Transform t in records) {
            LevelGroupRecord r = t.GetComponent<LevelGroupRecord>();
            if (r != null) {
            	r.typeID = -1;
            }
        }
    }
}
