using UnityEngine;

namespace Beldero.Utils
{
    public static class SpriteCollision
    {
        /// <summary>
        /// Whether the ray meets the transform's sprite within distance. Where the ray crosses the
        /// transform's plane, the point must be on the sprite of its visible SpriteRenderer (with alpha ≥ 0,
        /// on a pixel more opaque than alpha), or in the area of its enabled 2D collider. A bounds of some
        /// size also keeps the hit inside it.
        /// </summary>
        public static bool DetectSpriteCollision(this Transform tfm, float alpha, Ray ray, float distance, Bounds bounds)
        {
            float along = Vector3.Dot(ray.direction, tfm.forward);
            if (along == 0f)
                return false;
            float t = Vector3.Dot(tfm.position - ray.origin, tfm.forward) / along;
            Vector3 point = ray.GetPoint(t);
            if (t < 0f || t > distance || bounds.size != Vector3.zero && !bounds.Contains(point))
                return false;

            SpriteRenderer sprite = tfm.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.isVisible && sprite.sprite != null && OnSprite(sprite.sprite, tfm.InverseTransformPoint(point), alpha))
                return true;
            Collider2D area = tfm.GetComponent<Collider2D>();
            return area != null && area.enabled && tfm.gameObject.activeInHierarchy && area.OverlapPoint(point);
        }

        /// <summary>The same along the main camera's ray through the pointer (InputMT).</summary>
        public static bool DetectSpriteCollision(this Transform tfm, float alpha)
        {
            Camera cam = Camera.main;
            return tfm.DetectSpriteCollision(alpha, cam.ScreenPointToRay(InputMT.mousePosition), cam.farClipPlane - cam.nearClipPlane, default(Bounds));
        }

        static bool OnSprite(Sprite sprite, Vector3 local, float alpha)
        {
            Vector2 px = new Vector2(local.x, local.y) * sprite.pixelsPerUnit + sprite.pivot;
            if (px.x < 0f || px.y < 0f || px.x >= sprite.rect.width || px.y >= sprite.rect.height)
                return false;
            return alpha < 0f || sprite.texture.GetPixel((int)(sprite.rect.x + px.x), (int)(sprite.rect.y + px.y)).a > alpha;
        }
    }
}
