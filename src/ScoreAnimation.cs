/*
 * Shrinks the attached Text by one font point per frame and destroys the object after one second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreAnimation : MonoBehaviour
{
    Text     text;
    float    timer;

    void Start()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        timer += Time.deltaTime;
        text.fontSize -= 1;

        if (timer >= 1)
            Destroy(gameObject);
    }
}
