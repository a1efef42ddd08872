/*
 * Shows a frame rate smoothed by a running average of unscaled frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestingFPS : MonoBehaviour
{
 [SerializeField] private Text txtFrameRate;
 
    private float deltaTime;

    void Update()
    {
        // Moves 10% toward the latest frame time each frame, ignoring timeScale; a steady 0.02 s
        // gives 50 FPS.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

        float fps = 1.0f / deltaTime;
        txtFrameRate.text = string.Format("FPS: {0}", Mathf.Ceil(fps));
    }
}
