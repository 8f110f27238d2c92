/*
 * Shows its child objects while the game is loading or awaiting load confirmation, keeps them at a
 * fixed offset in front of the camera and spins them; in any other state the children are hidden.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class LoadingLogoController : MonoBehaviour
{
    public MeshRenderer MR;
    public Vector3 Rotation;
    public float RotationSpeed;

    public Vector3 CamOffset;

    bool lookAtSet = false;
    bool isVisible = false;

    private void Awake()
    {
        hide();
    }

    void hide()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        isVisible = false;
    }

    void show()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        isVisible = true;
    }

    void Update()
    {
        if (GameView.Instance.CurrentState == GameController.State.LOADING || GameView.Instance.CurrentState == GameController.State.LOADED_CONFIRM)
        {
            if (!isVisible)
                show();

            // CamOffset is measured along the camera's own axes: z forward, x right, y up.
            Vector3 myPos = (Camera.main.transform.forward * CamOffset.z) + (Camera.main.transform.right * CamOffset.x) + (Camera.main.transform.up * CamOffset.y);

            transform.position = Camera.main.transform.position + myPos;

            // Only the first shown frame faces the camera; lookAtSet is never cleared, so later
            // loads keep whatever rotation has built up since.
            if (!lookAtSet)
            {
                lookAtSet = true;
                transform.LookAt(Camera.main.transform);
            }

            transform.Rotate(Rotation, RotationSpeed, Space.Self);
        }
        else
        {
            if (isVisible)
                hide();
        }
    }
}
