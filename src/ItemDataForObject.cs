/*
 * Holds per-item save data for each kind of level object. Each subclass captures and reapplies the
 * settings of its object's components and children on top of the transform saved by ItemsData.
 * Most rely on a fixed child order: indexes 0 and 1 for the parts of hanging blocks, cars,
 * vortices and switches, the last child for a rope, and index 2 for a switch-move target. Capture
 * and apply must see the same prefab layout, because apply reads the fields that capture filled.
 */
using System.Collections.Generic;
using UnityEngine;


#region BallData
/// <summary>
/// Adds nothing to RigibodyItemsData, so balls save their transform, mass, gravity scale and
/// material.
/// </summary>
[System.Serializable]
public class BallData : RigibodyItemsData
{
    public BallData()
    {
    }
}

#endregion

#region HangingData
[System.Serializable]
public class HangingBlockData : ItemsData
{
    /// <summary>
    /// Transforms of child 0, the root, and child 1, the hinged block, captured separately from the
    /// object's own transform.
    /// </summary>
    public Trasnform_PSRData rootInfo;
    public Trasnform_PSRData blockInfo;
    public float blockMass;
    public float blockGravityScale;
    /// <summary>
    /// Hinge anchors pass through Vec2, so they come back truncated to two decimals.
    /// </summary>
    public Vec2 anchor;
    public Vec2 connectedAnchor;

    public HangingBlockData()
    {
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        // Child order must match capture: index 0 is the root, and index 1 is the block holding
        // the Rigidbody2D and HingeJoint2D.
        var boxRoot = o.transform.GetChild(0);
        var block = o.transform.GetChild(1);
        rootInfo.SetTrByData(boxRoot);
        blockInfo.SetTrByData(block);
        var blockRb2d = block.GetComponent<Rigidbody2D>();
        blockRb2d.mass = blockMass;
        blockRb2d.gravityScale = blockGravityScale;
        var hj2d = block.GetComponent<HingeJoint2D>();
        hj2d.anchor = anchor.ToVector2();
        hj2d.connectedAnchor = connectedAnchor.ToVector2();
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        var boxRoot = o.transform.GetChild(0);
        var block = o.transform.GetChild(1);
        rootInfo = new Trasnform_PSRData(boxRoot);
        blockInfo = new Trasnform_PSRData(block);
        var blockRb2d = block.GetComponent<Rigidbody2D>();
        blockMass = blockRb2d.mass;
        blockGravityScale = blockRb2d.gravityScale;
        var hj2d = block.GetComponent<HingeJoint2D>();
        anchor = new Vec2(hj2d.anchor);
        connectedAnchor = new Vec2(hj2d.connectedAnchor);
    }
}
#endregion

#region BoombData

/// <summary>
/// Adds the Boomb component's settings to the rigidbody data; range and force stay 0 until
/// captured.
/// </summary>
[System.Serializable]
public class BoombData : RigibodyItemsData
{
    public float range = 0;
    public float force = 0;
    public float triggerImpulse;

    public BoombData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // The Boomb fields effectRange, effectPower and triggerImpulse are stored under the names
        // range, force and triggerImpulse.
        var bo = o.GetComponent<Boomb>();
        range = bo.effectRange;
        force = bo.effectPower;
        triggerImpulse = bo.triggerImpulse;
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var bo = o.GetComponent<Boomb>();
        bo.effectRange = range;
        bo.effectPower = force;
        bo.triggerImpulse = triggerImpulse;
    }
}

#endregion

#region CircleRingData
/// <summary>
/// Only the ring's transform is saved.
/// </summary>
[System.Serializable]
public class CircleRingData : ItemsData
{
    public CircleRingData()
    {
    }
}
#endregion

#region CubeData
/// <summary>
/// Both overrides only call base, so cubes save the same rigidbody fields as RigibodyItemsData.
/// </summary>
[System.Serializable]
public class CubeData : RigibodyItemsData
{
    public CubeData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
    }
}
#endregion

#region CarData
[System.Serializable]
public class CarData : RigibodyItemsData
{
    /// <summary>
    /// Child 0 is the right wheel and child 1 the left.
    /// </summary>
    public Trasnform_PSRData wheelRight;
    public Trasnform_PSRData wheelLeft;
    public Vec2 anchorRight;
    public Vec2 anchorLeft;
    /// <summary>
    /// Motor on/off is kept per joint, while suspension frequency and motor speed are taken from
    /// the first joint only.
    /// </summary>
    public bool useMotor1;
    public bool useMotor2;

    public float frequency;//摇摆频率
    public float motorSpeed;//车轮转动的马达速度

    public CarData()
    {
    }
    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        var wheelGoR = o.transform.GetChild(0);
        var wheelGoL = o.transform.GetChild(1);
        wheelRight = new Trasnform_PSRData(wheelGoR);
        wheelLeft = new Trasnform_PSRData(wheelGoL);
        // Joints are matched by the order GetComponents returns them: index 0 pairs with the right
        // anchor and index 1 with the left.
        var wjs = o.GetComponents<WheelJoint2D>();
        anchorRight = new Vec2(wjs[0].anchor);
        anchorLeft = new Vec2(wjs[1].anchor);
        // With frequency 4 on joint 0 and 2 on joint 1, both joints get 4 on restore.
        frequency = wjs[0].suspension.frequency;
        motorSpeed = wjs[0].motor.motorSpeed;
        useMotor1 = wjs[0].useMotor;
        useMotor2 = wjs[1].useMotor;
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var wheelGoR = o.transform.GetChild(0);
        var wheelGoL = o.transform.GetChild(1);
        var wjs = o.GetComponents<WheelJoint2D>();
        wheelRight.SetTrByData(wheelGoR);
        wheelLeft.SetTrByData(wheelGoL);
        wjs[0].anchor = anchorRight.ToVector2();
        wjs[1].anchor = anchorLeft.ToVector2();
        // Suspension and motor are structs, so each is read from joint 0, changed, and assigned to
        // both joints; their other settings also come from joint 0.
        var suspension = wjs[0].suspension;
        suspension.frequency = frequency;
        wjs[0].suspension = suspension;
        wjs[1].suspension = suspension;
        var motor = wjs[0].motor;
        motor.motorSpeed = motorSpeed;
        wjs[0].motor = motor;
        wjs[1].motor = motor;
        wjs[0].useMotor = useMotor1;
        wjs[1].useMotor = useMotor2;
    }

}
#endregion

#region FanData
[System.Serializable]
public class FanData : ItemsData
{
    /// <summary>
    /// Offset and size of the effector's BoxCollider2D, and the AreaEffector2D force magnitude.
    /// </summary>
    public Vec2 offSet;
    public Vec2 size;
    public float force;

    public FanData()
    {
    }


    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // The area effector and its box collider live on child 0, not on the fan root.
        var effector = o.transform.GetChild(0);

        var ae = effector.GetComponent<AreaEffector2D>();
        var bc = effector.GetComponent<BoxCollider2D>();
        force = ae.forceMagnitude;
        offSet = new Vec2(bc.offset);
        size = new Vec2(bc.size);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var effector = o.transform.GetChild(0);

        var bc = effector.GetComponent<BoxCollider2D>();
        // Offset and size come back truncated to two decimals by Vec2, e.g. 1.257 becomes 1.25.
        bc.offset = Vec2.ToVector2(offSet);
        bc.size = Vec2.ToVector2(size);

        var ae = effector.GetComponent<AreaEffector2D>();
        ae.forceMagnitude = force;
    }
}
#endregion

#region SpeedUpData
[System.Serializable]
public class SpeedUpData : ItemsData
{
    public Vec2 offSet;
    public Vec2 size;
    public float force;

    public SpeedUpData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // Unlike FanData, the effector and collider sit on the object itself.
        var ae = o.GetComponent<AreaEffector2D>();
        var bc = o.GetComponent<BoxCollider2D>();
        force = ae.forceMagnitude;
        offSet = new Vec2(bc.offset);
        size = new Vec2(bc.size);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var ae = o.GetComponent<AreaEffector2D>();
        var bc = o.GetComponent<BoxCollider2D>();
        ae.forceMagnitude = force;
        bc.offset = Vec2.ToVector2(offSet);
        bc.size = Vec2.ToVector2(size);
    }
}
#endregion

#region VortexData
[System.Serializable]
public class VortexData : ItemsData
{
    /// <summary>
    /// Each of the two children holds a Vortex component with its own direction point, speed and
    /// isCanGetIn flag.
    /// </summary>
    public Trasnform_PSRData v1;
    public Trasnform_PSRData v2;
    public Vec2 dir1;
    public Vec2 dir2;
    public float speed1;
    public float speed2;
    public bool isCanGetIn1 = true;
    public bool isCanGetIn2 = true;

    public VortexData()
    {
    }

    /// <summary>
    /// Captures each child's transform and Vortex settings in matching pairs: suffix 1 for child 0,
    /// suffix 2 for child 1.
    /// </summary>
    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        var go1 = o.transform.GetChild(0);
        var go2 = o.transform.GetChild(1);
        v1 = new Trasnform_PSRData(go1);
        v2 = new Trasnform_PSRData(go2);
        var v1Comp = go1.GetComponent<Vortex>();
        var v2Comp = go2.GetComponent<Vortex>();
        // Direction is the dirPoint's local position stored in 2D, so restoring sets its z to 0.
        dir1 = new Vec2(v1Comp.dirPoint.localPosition);
        dir2 = new Vec2(v2Comp.dirPoint.localPosition);
        speed1 = v1Comp.speed;
        speed2 = v2Comp.speed;
        isCanGetIn1 = v1Comp.isCanGetIn;
        isCanGetIn2 = v2Comp.isCanGetIn;
    }


    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var g1 = o.transform.GetChild(0);
        var g2 = o.transform.GetChild(1);
        v1.SetTrByData(g1);
        v2.SetTrByData(g2);
        var v1Comp = g1.GetComponent<Vortex>();
        var v2Comp = g2.GetComponent<Vortex>();
        v1Comp.dirPoint.localPosition = dir1.ToVector2();
        v2Comp.dirPoint.localPosition = dir2.ToVector2();
        v1Comp.speed = speed1;
        v2Comp.speed = speed2;
        v1Comp.isCanGetIn = isCanGetIn1;
        v2Comp.isCanGetIn = isCanGetIn2;
    }
}
#endregion

#region RopeData
[System.Serializable]
public class RopeData : ItemsData
{
    /// <summary>
    /// Transform of the ball at the end of the rope; after capture, its localPos holds a world
    /// position.
    /// </summary>
    public Trasnform_PSRData ballInfo;
    public float ballMass;
    public float ballGravityScale;

    public RopeData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // The ball is the first child of the object's last child.
        var balllGo = o.transform.GetChild(o.transform.childCount - 1).GetChild(0);
        ballInfo = new Trasnform_PSRData(balllGo);
        // Overwrites the captured local position with the world position, which apply writes back
        // as a world position after SetTrByData.
        ballInfo.localPos = new Vec3(balllGo.position);
        var ballRb2d = balllGo.GetComponent<Rigidbody2D>();
        ballMass = ballRb2d.mass;
        ballGravityScale = ballRb2d.gravityScale;
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var c = o.transform.GetChild(o.transform.childCount - 1);
        var ballRb2d = c.GetChild(0).GetComponent<Rigidbody2D>();
        ballRb2d.mass = ballMass;
        ballRb2d.gravityScale = ballGravityScale;
        ballInfo.SetTrByData(ballRb2d.transform);
        // Runs after SetTrByData, so the stored world position decides where the ball ends up.
        ballRb2d.transform.position = ballInfo.localPos.ToVector3();
        // SortRope runs last, after the ball is placed and its body settings are applied.
        o.GetComponent<Rope>().SortRope();
    }
}
#endregion

#region SwitchBlockData
/// <summary>
/// Base for switch items; subclasses add settings read from the switch at child 0.
/// </summary>
[System.Serializable]
public class SwitchBlockData : ItemsData
{
    /// <summary>
    /// Child 0 is the switch and child 1 the block.
    /// </summary>
    public Trasnform_PSRData switchInfo;
    public Trasnform_PSRData blockInfo;

    public SwitchBlockData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        switchInfo = new Trasnform_PSRData(o.transform.GetChild(0));
        blockInfo = new Trasnform_PSRData(o.transform.GetChild(1));
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        switchInfo.SetTrByData(o.transform.GetChild(0));
        blockInfo.SetTrByData(o.transform.GetChild(1));
    }
}

[System.Serializable]
public class SwitchMoveBlockData : SwitchBlockData
{
    public float speed;
    /// <summary>
    /// Local position of child 2, the move target, kept in Vec3 without truncation.
    /// </summary>
    public Vec3 desLocalPos;

    public SwitchMoveBlockData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // The trigger speed lives on the switch at child 0.
        var smb = o.transform.GetChild(0).GetComponent<SwitchMoveBlock>();
        speed = smb.triggerSpeed;
        desLocalPos = new Vec3(o.transform.GetChild(2).localPosition);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        o.transform.GetChild(0).GetComponent<SwitchMoveBlock>().triggerSpeed = speed;
        o.transform.GetChild(2).localPosition = Vec3.ToVector3(desLocalPos);
    }
}

[System.Serializable]
public class SwitchScaleBlockData : SwitchBlockData
{
    public float scaleTime;
    /// <summary>
    /// Target size of the Switch2ScaleBlock on child 0, truncated by Vec2; scaleTime holds its time
    /// field.
    /// </summary>
    public Vec2 tarScaleSize;

    public SwitchScaleBlockData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        var switch2ScaleBlock = o.transform.GetChild(0).GetComponent<Switch2ScaleBlock>();
        scaleTime = switch2ScaleBlock.time;
        tarScaleSize = new Vec2(switch2ScaleBlock.sizeTar);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var switch2ScaleBlock = o.transform.GetChild(0).GetComponent<Switch2ScaleBlock>();
        switch2ScaleBlock.time = scaleTime;
        switch2ScaleBlock.sizeTar = tarScaleSize.ToVector2();
    }
}
#endregion

#region PlankData
[System.Serializable]
public class PlankData : ItemsData
{
    /// <summary>
    /// Rigidbody data for the plank root (d1) and its first two children (d2, d3), each tagged
    /// ItemsTpye.None, while the plank itself keeps the real type.
    /// </summary>
    public RigibodyItemsData d1;
    public RigibodyItemsData d2;
    public RigibodyItemsData d3;
    /// <summary>
    /// The default of 20 is replaced on capture by the Plank component's breakForce.
    /// </summary>
    public float force = 20;
    public PlankData()
    {
    }

    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        d1 = new RigibodyItemsData();
        d2 = new RigibodyItemsData();
        d3 = new RigibodyItemsData();
        // d1 captures the root again, so its transform duplicates baseInfo, and apply writes it a
        // second time.
        d1.SetItemsDataFromGameObject(o, ItemsTpye.None);
        d2.SetItemsDataFromGameObject(o.transform.GetChild(0).gameObject, ItemsTpye.None);
        d3.SetItemsDataFromGameObject(o.transform.GetChild(1).gameObject, ItemsTpye.None);
        force = o.GetComponent<Plank>().breakForce;
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        // Each part is applied only if it is present and its child exists, so data with missing
        // parts or a plank with fewer children still loads.
        if (d1 != null)
        {
            d1.SetGameObjectWithItemsData(o);
        }
        if (d2 != null && o.transform.childCount >= 1)
        {
            d2.SetGameObjectWithItemsData(o.transform.GetChild(0).gameObject);
        }
        if (d3 != null && o.transform.childCount >= 2)
        {
            d3.SetGameObjectWithItemsData(o.transform.GetChild(1).gameObject);
        }
        o.GetComponent<Plank>().breakForce = force;
    }
}
#endregion

#region BoundsLineData
/// <summary>
/// BoundsLine Data持久化数据
/// </summary>
[System.Serializable]
public class BoundsLineData : ItemsData
{
    public BoundsLineData()
    {
    }
}
#endregion

#region GroundData
[System.Serializable]
public class GroundData : ItemsData
{
    /// <summary>
    /// The rendered mesh, the collider outline paths and the path control points are stored
    /// separately, and each is restored directly.
    /// </summary>
    public TerrainMeshData meshData;
    public List<Vec2[]> colliderPoints;
    public List<Vec2> controlPoints;
    public string physicMaterialName = string.Empty;

    public GroundData()
    {
    }

    /// <summary>
    /// Requires a MeshFilter, a PolygonCollider2D and the path terrain component on the object
    /// itself.
    /// </summary>
    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        var meshFilter = o.GetComponent<MeshFilter>();
        meshData = new TerrainMeshData(meshFilter.sharedMesh);
        var pCollider = o.GetComponent<PolygonCollider2D>();
        colliderPoints = new List<Vec2[]>();
        for (int i = 0; i < pCollider.pathCount; i++)
        {
            // Each path becomes its own Vec2 array, so every collider point is truncated toward
            // zero to two decimals.
            colliderPoints.Add(Vec2.FromArray(pCollider.GetPath(i)).ToArray());
        }

        controlPoints = new List<Vec2>();

        var f2DtPath = o.GetComponent<Ferr2DT_PathTerrain>();
        // Only point positions are kept; restore re-adds every point as Sharp.
        controlPoints.AddRange(Vec2.FromArray(f2DtPath.PathData.GetPoints()));

        if(pCollider.sharedMaterial != null)
        {
            physicMaterialName = pCollider.sharedMaterial.name;
            physicMaterialName = physicMaterialName.Replace("(Clone)", string.Empty);
        }
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        var meshFilter = o.GetComponent<MeshFilter>();
        // Assigning mesh gives this object its own Mesh built from the saved data.
        meshFilter.mesh = meshData.CreateMesh();

        var pCollider = o.GetComponent<PolygonCollider2D>();
        // The path count is set first so each SetPath index below exists; zero saved paths leave
        // the collider with no paths.
        pCollider.pathCount = colliderPoints.Count;
        for (int i = 0; i < pCollider.pathCount; i++)
        {
            pCollider.SetPath(i, Vec2.ToVector2Array(colliderPoints[i]).ToArray());
        }

        var f2DtPath = o.GetComponent<Ferr2DT_PathTerrain>();
        // Cleared before adding, so the saved points do not stack onto the prefab's own path.
        f2DtPath.PathData.Clear();
        for (int i = 0; i < controlPoints.Count; i++)
        {
            // Stored points go back in their saved order.
            f2DtPath.AddPoint(controlPoints[i].ToVector2(), -1, Ferr.PointType.Sharp);
        }

        if (physicMaterialName != null && physicMaterialName != string.Empty)
        {
            // Same (Clone)-stripped lookup as RigibodyItemsData, here applied to the
            // PolygonCollider2D.
            pCollider.sharedMaterial = Resources.Load<PhysicsMaterial2D>("PhysicMaterial/" + physicMaterialName);
        }
    }
}
#endregion
