// Stand-in for DOTween and for the namespaces the scripts only name in `using`, not the real
// packages: a tween sets its end value at once.
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        public Tweener SetUpdate(bool isIndependentUpdate) => this;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            target.localPosition = new Vector3(endValue, target.localPosition.y, target.localPosition.z);
            return new Tweener();
        }
    }
}

namespace DG.Tweening.Core.Easing { public class EaseManager { } }

namespace UnityEngine.SceneManagement { public class SceneManager { } }

namespace Excel { public class ExcelReader { } }
