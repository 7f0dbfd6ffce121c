using UnityEngine;

public class CubeRotator : MonoBehaviour
{
    private Transform cube;
    public float speed = 15f;
    private bool shouldRotate = true;

    // Start is called before the first frame update
    void Start()
    {
        cube = GetComponent<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (shouldRotate)
        {
            // Speed is in degrees per second about the local z axis, so 15 turns once every 24
            // seconds.
            cube.Rotate(Vector3.forward, Time.deltaTime * speed);
        }
    }

    public void togglePauseRotation()
    {
        Debug.Log("toggle pause");
        shouldRotate = !shouldRotate;
    }
}
