using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TiledMiniMap : MonoBehaviour {
    public TrackPartsData[] partsDataList;

    [SerializeField]
    private Sprite[] trackPartsSprites;

    public List<Image> partsList;

    private float mapScale = 1f;
    public float posScale = 1f;

    public bool Visible { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
    public float MapScale { get { return mapScale; } set { mapScale = value; transform.localScale = Vector3.one * mapScale; } }

    public Bounds FindCenter() {
        if (partsList.Count == 0)
            return new Bounds();

        // The bounds start at 0, so the box always contains the local origin.
        float minX = 0f;
        float maxX = 0f;
        float minY = 0f;
        float maxY = 0f;
        float minZ = 0f;
        float maxZ = 0f;

        foreach (Image img in partsList) {
            Vector2 offset = img.rectTransform.localPosition;
            Vector2 rMin = img.rectTransform.rect.min + offset;
            Vector2 rMax = img.rectTransform.rect.max + offset;
            if (minX > rMin.x) minX = rMin.x;
            if (minY > rMin.y) minY = rMin.y;
            if (maxX < rMax.x) maxX = rMax.x;
            if (maxY < rMax.y) maxY = rMax.y;
        }

        return new Bounds(new Vector3((maxX + minX) / 2, (maxY + minY) / 2, 0), new Vector3((maxX - minX) / 2, (maxY - minY) / 2, 0));
    }

	public void BuildTrack() {
        if (partsList != null && partsList.Count > 0) {
            // DestroyImmediate also removes the parts in edit mode.
            while (partsList.Count > 0) {
                DestroyImmediate(partsList[0].gameObject);
                partsList.RemoveAt(0);
            }
        }
        
        // Without sprites, the old parts are still cleared and none are built.
        if (trackPartsSprites == null || trackPartsSprites.Length == 0)
            return;

        partsList = new List<Image>();

        foreach (TrackPartsData partsData in partsDataList) {
            InstantiateParts(partsData);
        }

        // Sorts by descending z. Later siblings draw on top, so parts with higher track y, which
        // have lower z, end up in front.
        partsList.Sort(delegate(Image x, Image y) {
            Vector3 xPos = x.rectTransform.anchoredPosition3D;
            return -(xPos.z.CompareTo(y.rectTransform.anchoredPosition3D.z));
        });

        if (partsList.Count == 0)
            return;

        // Consecutive sibling indices start from the position of the first part.
        int firstSiblingIndex = partsList[0].rectTransform.GetSiblingIndex();

        for (int i = 0; i < partsList.Count; i++) {
            partsList[i].rectTransform.SetSiblingIndex(firstSiblingIndex + i);
        }
	}

	private void InstantiateParts(TrackPartsData data) {
        GameObject tilePartsGO = new GameObject(System.Enum.GetName(typeof(TrackPartsType), data.type));
        tilePartsGO.transform.SetParent(transform);
        tilePartsGO.transform.localScale = tilePartsGO.transform.localScale * transform.lossyScale.x;
        // Track x/z maps to map x/y, and track height goes into z for draw ordering.
        tilePartsGO.transform.localPosition = new Vector3(data.position.x * posScale, data.position.z * posScale, data.position.y * -1f);
        // Track yaw becomes a screen rotation, negated because the map's y axis points up.
        tilePartsGO.transform.eulerAngles = Vector3.forward * (data.eulerAngles.y * -1);

        Image tileImg = tilePartsGO.AddComponent<Image>();
        // trackPartsSprites must follow TrackPartsType value order.
        tileImg.sprite = trackPartsSprites[(int)data.type];
        tileImg.SetNativeSize();

        partsList.Add(tileImg);
	}
}
