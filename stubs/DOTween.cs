// A small working replacement of DOTween's DOTweenAnimation, which can't be had here: a scale
// tween, restarted by id, that takes localScale toward an end value over a duration.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id;
        public Vector3 endValue;
        public float duration;
        Vector3 from;
        float elapsed;

        void Start()
        {
            from = transform.localScale;
            elapsed = duration;
        }

        public void DORestartById(string id)
        {
            if (id != this.id) return;
            elapsed = 0;
            transform.localScale = from;
        }

        void Update()
        {
            if (elapsed >= duration) return;
            elapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(from, endValue, elapsed / duration);
        }
    }
}
