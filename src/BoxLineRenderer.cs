/*
 * Draws one face of the box outline by feeding four corners from MeshController into this object's
 * LineRenderer, chosen by wallSpace. The outline is drawn on Start and redrawn on every frame
 * while any touch is present, so it follows corner edits. The v corners form one face (Down) and
 * the vv corners the opposite one (Up), and each side face mixes two of each.
 */
using UnityEngine;

public class BoxLineRenderer:MonoBehaviour
{
    public WallSpace wallSpace;
    // Use this for initialization
    void Start()
    {

        CreateLine();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount>0)
        {
            CreateLine();
        }
    }
    void CreateLine()
    {
        // None leaves the line's positions as they are. GetComponent needs a LineRenderer on this
        // same GameObject.
        switch (wallSpace)
        {
            case WallSpace.None:
                
                break;
            case WallSpace.Down:
                Vector3[] arrDown = { MeshController.Instance.v1, MeshController.Instance.v2, MeshController.Instance.v3, MeshController.Instance.v4 };
                GetComponent<LineRenderer>().SetPositions(arrDown);
                break;
            case WallSpace.Right:
                // The order walks a closed loop: along v1 to v2, across to vv2, then back to vv1.
                // A different order would draw crossed lines.
                Vector3[] arrRight = { MeshController.Instance.v1, MeshController.Instance.v2, MeshController.Instance.vv2, MeshController.Instance.vv1};
                GetComponent<LineRenderer>().SetPositions(arrRight);
                break;
            case WallSpace.Forword:
                Vector3[] arrForword = { MeshController.Instance.v2, MeshController.Instance.v3, MeshController.Instance.vv3, MeshController.Instance.vv2 };
                GetComponent<LineRenderer>().SetPositions(arrForword);
                break;
            case WallSpace.Left:
                Vector3[] arrLeft = { MeshController.Instance.v3, MeshController.Instance.v4, MeshController.Instance.vv4, MeshController.Instance.vv3};
                GetComponent<LineRenderer>().SetPositions(arrLeft);
                break;
            case WallSpace.Up:
                Vector3[] arrUp = { MeshController.Instance.vv1, MeshController.Instance.vv2, MeshController.Instance.vv3, MeshController.Instance.vv4 };
                GetComponent<LineRenderer>().SetPositions(arrUp);
                break;
            default:
                break;
        }
    }
}
