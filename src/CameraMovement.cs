/*
 * Each frame the camera lowers its floor once the player has advanced far enough. It then follows
 * the player and moves the water plane under it. Horizontal position only ratchets forward:
 * currentX follows the player rightward but never back, and stageLock can cap it, while height
 * tracks the player plus an offset within a clamped band. After moving, it publishes a window of
 * 40 units either side as minX and maxX, and records the furthest x reached with its fraction of
 * gameState_end.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    [Header ("Player")]
    public Transform thePlayer;
    [HideInInspector]
    public bool isFollowingThePlayer;

    [Header ("Movement Boundary")]
    public float minX;
    public float maxX;

    [Header("Water Shader")]
    public Transform waterTransform;

    [Header("Camera Record")]
    public float gameStage_now;
    public float gameState_end;
    public float gameState_percentage;
    public float currentX, currentY, targetX, targetY, stageLock;

    [Range(0f, 0.5f)]
    public float cameraShaking;

    public float cameraYOffSet = 10;
    public float cameraZOffSet = -35;
    public float cameraMinY = - 10; 
    Transform myTransform;

    void Start()
    {
        isFollowingThePlayer = true;
        // Only a seed value; the first MoveTheCamera call overwrites minX with currentX - 40.
        minX = thePlayer.position.x;
        myTransform = GetComponent<Transform>();
    }

    void Update()
    {
        // CameraAdjust runs first so a lowered floor applies in the same frame, and WaterTracking
        // runs last so the water uses this frame's currentX and currentY.
        CameraAdjust();
        MoveTheCamera();
        WaterTracking();
    }

    void MoveTheCamera()
    {
        if (isFollowingThePlayer)
        {
            targetX = thePlayer.position.x;
            targetY = thePlayer.position.y;
            if (targetX > currentX)
            {
                currentX = targetX;
            }
            currentY = Mathf.Clamp(targetY + cameraYOffSet, cameraMinY, 40);
            // A stageLock of zero means no cap; otherwise x stays in 0..stageLock, e.g. stageLock
            // 500 and x 620 give 500.
            if (stageLock != 0) { currentX = Mathf.Clamp (currentX, 0, stageLock);}
            // The shake offsets only the shown x, so it never builds up in currentX.
            float shakeX = 0f;
            if(cameraShaking > 0)
            {
                shakeX = Random.Range(-cameraShaking, cameraShaking);
                currentY += Random.Range(-cameraShaking, cameraShaking);
            }

            myTransform.position = new Vector3(currentX + shakeX, currentY, cameraZOffSet);
            minX = currentX - 40;
            maxX = currentX + 40;

            if (currentX > gameStage_now)
            {
                gameStage_now = currentX;
                gameState_percentage = gameStage_now / gameState_end;
            }
        }
    }

    void CameraAdjust()
    {
        if (gameStage_now >= 2200 && cameraMinY > -20)
        {
            cameraMinY = -20;
        }
    }

    void WaterTracking()
    {
        Vector3 temp = new Vector3(currentX, Mathf.Clamp (currentY, -50, 12), -30);
        // Above 23 the water is hidden; below that its y is kept within -50..12.
        if (currentY > 23)
        {
            waterTransform.gameObject.SetActive(false);
        }
        else
        {
            waterTransform.position = temp;
            waterTransform.gameObject.SetActive(true);
        }
    }
}
