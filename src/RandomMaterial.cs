using UnityEngine;

public class RandomMaterial : MonoBehaviour
{
    public Material[] Materials;

    // Start is called before the first frame update
    void Start()
    {
        // Materials must not be empty; the integer range excludes Length, so every index is valid.
        GetComponent<Renderer>().material = Materials[Random.Range(0, Materials.Length)];
    }
}
