/*
 * On start, scatters a random number of prefab copies as children on the UI layer. Each copy gets
 * a random position, scale, rotation and sprite, and is sorted just behind MaskOrder.
 */
using UnityEngine;
public class RandomSpawn : MonoBehaviour
{
    public GameObject Prefab;
    public Sprite[] Sprites;
    public int MaxCount;
    public float MaxRange;
    public float MaxSize;
    public float MaxRotation;
    public int MaskOrder;
    public int mask;

    void Start()
    {
        mask = UnityEngine.LayerMask.NameToLayer("UI");
        // The count rounds a uniform value, so anything from 0 to MaxCount inclusive can occur.
        int count = Mathf.RoundToInt(Random.value * MaxCount);

        for (int i = 0; i < count; i++)
        {
            GameObject go = GameObject.Instantiate(Prefab);
            go.layer = mask;
            go.transform.parent = transform;
            // Copies land in a square MaxRange wide, centred on this transform.
            go.transform.localPosition = new Vector3((Random.value - 0.5f) * MaxRange, (Random.value - 0.5f) * MaxRange, 0);
            // The scale falls between MaxSize and 3 × MaxSize.
            go.transform.localScale = Vector3.one * (MaxSize + Random.value * MaxSize * 2);
            go.transform.localRotation = Quaternion.Euler(0, 0, Random.value * MaxRotation * 2);

            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            // Each prefab needs a SpriteRenderer, and Sprites must be non-empty.
            sr.sprite = Sprites[Random.Range(0, Sprites.Length)];
            sr.sortingOrder = MaskOrder - 1;
        }
    }
}
