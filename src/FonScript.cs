/*
 * Scrolls the sprite's shared material texture each frame; the offset grows with time times Speed,
 * y at a fifth of x's rate, both wrapped into [0,1).
 */
using UnityEngine;

public class FonScript : MonoBehaviour
{
    [SerializeField] private float Speed;
    private SpriteRenderer fonRenderer;

    void Awake()
    {
        fonRenderer = GetComponent<SpriteRenderer>();
    }

    private void Move(SpriteRenderer spriteRenderer, float speed)
    {
        float x = Mathf.Repeat(Time.time * speed, 1);
        float y = Mathf.Repeat(Time.time * speed * 0.2f, 1);

        Vector2 offset = new Vector2(x, y);

        spriteRenderer.sharedMaterial.SetTextureOffset("_MainTex", offset);
    }

    void Update()
    {
        Move(fonRenderer, Speed);
    }
}
