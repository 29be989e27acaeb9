/*
 * Saves and restores a level object's settings. SetItemsDataFromGameObject captures them from a
 * scene object, and SetGameObjectWithItemsData writes them back. Subclasses extend both methods
 * and call base first, so the transform is handled before their own fields.
 */
using UnityEngine;

public class ItemsData
{
    public ItemsTpye itemsTpye;
    public Trasnform_PSRData baseInfo;

    public ItemsData()
    {
    }


    public virtual void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        itemsTpye = t;
        baseInfo = new Trasnform_PSRData(o.transform);
    }

    public virtual void SetGameObjectWithItemsData(GameObject o)
    {
        baseInfo.SetTrByData(o.transform);
    }
}

public class RigibodyItemsData : ItemsData
{
    public float mass;
    public float gravityScale;
    public string physicMaterialName = string.Empty;

    public RigibodyItemsData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        var rb2d = o.GetComponent<Rigidbody2D>();
        mass = rb2d.mass;
        gravityScale = rb2d.gravityScale;
        if (rb2d.sharedMaterial != null)
        {
            physicMaterialName = rb2d.sharedMaterial.name;
            // Instantiated materials carry a (Clone) suffix. Stripping it leaves a name that can
            // be looked up under the PhysicMaterial resources path on restore.
            physicMaterialName = physicMaterialName.Replace("(Clone)", string.Empty);
        }
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var rb2d = o.GetComponent<Rigidbody2D>();
        rb2d.mass = mass;
        rb2d.gravityScale = gravityScale;
        // An empty name keeps whatever material the body already has, while a name with no
        // matching asset sets the material to null.
        if (physicMaterialName != null && physicMaterialName != string.Empty)
        {
            rb2d.sharedMaterial = Resources.Load<PhysicsMaterial2D>("PhysicMaterial/" + physicMaterialName);
        }
    }

}
