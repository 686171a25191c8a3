using System.Collections.Generic;
using UnityEngine;

public class WheelParts : Parts
{
    [SerializeField] SizeType size;
    [SerializeField] float[] modelScales = { 0.75f, 0.8f, 0.9f, 1.0f, 1.05f };

    public SizeType Size
    {
        get
        {
            return size;
        }

        set
        {
            size = value;
            // The cast enum value indexes modelScales, so it must stay within 0 to 4; for example,
            // index 3 gives scale 1.0.
            CacheTransform.localScale = Vector3.one * modelScales[(int)size];
        }
    }

    public override void SetData(Dictionary<string, object> data)
    {
        base.SetData(data);
        // Going through the property also rescales the model. A missing "size" key throws.
        Size = Util.ParseTo<SizeType>((string)data["size"]);
    }

    public override void Animate(float val)
    {
        // BLWheel and FLWheel turn about +X, all other wheels about -X, so the same val spins them
        // in opposite directions.
        if (id == PartsID.BLWheel || id == PartsID.FLWheel)
        {
            CacheTransform.Rotate(Vector3.right, val);
        }
        else
        {
            CacheTransform.Rotate(Vector3.left, val);
        }
    }

}
