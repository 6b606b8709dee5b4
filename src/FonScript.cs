using UnityEngine;

public class FonScript : MonoBehaviour
{
    [SerializeField] private float Speed;
    private SpriteRenderer fonMat;

    void Awake()
    {
        fonMat = GetComponent<SpriteRenderer>();
    }

    private void Move(SpriteRenderer mesh, float speed)
    {
        // The x offset wraps in [0,1) so the texture tiles endlessly; y moves at a fifth of that
        // speed.
        float y = Mathf.Repeat(Time.time * speed, 1);
        float u = Mathf.Repeat(Time.time * speed * 0.2f, 1);

        Vector2 offset = new Vector2(y, u);

        // sharedMaterial changes the material asset shared by every renderer using it, not a
        // per-object copy.
        mesh.sharedMaterial.SetTextureOffset("_MainTex", offset);
    }

    void Update()
    {
        Move(fonMat, Speed);
    }
}
