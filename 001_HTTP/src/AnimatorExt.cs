/***
 *	AnimatorExtension
 */


using System;
using UnityEngine;
using System.Collections;



/// <summary>
/// Animator拡張クラス
/// </summary>
public static class AnimatorExt
{
    // NOTE: リバインドや表示前に必ず呼ぶ
    public static void ModifyDefaultProperties(this Animator animator, Action action)
    {
        // The caller's changes are applied first so that Rebind picks them up.
        action();
        animator.Rebind();
    }



    /// <summary>
    /// 遷移中の場合は遷移先を返す
    /// </summary>
    /// <returns>取得失敗時は表示されているアニメーションのハッシュ名を返す</returns>
    public static int GetNameHashImmediatly(this Animator animator, int layerIdx = 0)
    {
        // During a transition on the layer this returns the destination state's full path hash,
        // otherwise the current state's. For example, while blending from Idle to Open it already
        // returns Open.
        return (animator.IsInTransition(layerIdx) ? animator.GetNextAnimatorStateInfo(layerIdx) : animator.GetCurrentAnimatorStateInfo(layerIdx)).fullPathHash;
    }



    /// <summary>
    /// 準備アクションが完了して、遷移が完了している場合はやることをやる
    /// </summary>
    /// <param name="monoBehaviour">コルーチンを開始してもらうやつ</param>
    /// <param name="triggerName">開始トリガー名</param>
    /// <param name="layerFullname">対象になるレイヤーのフルパス名</param>
    /// <param name="prepareAction">描画を実行するために必要な用意の作成アクション</param>
    /// <param name="prepareActionArg">prepareAction の引数</param>
    /// <param name="iterate">描画中に毎フレーム呼んでほしいもの(常に成功していること)</param>
    /// <param name="afterAction">遷移が完了した際に実行する処理</param>
    /// <param name="afterActionArg">afterAction の引数</param>
    public static void DisplayWithPrepare(this Animator animator,
                                            MonoBehaviour monoBehaviour,
                                            string triggerName,
                                            int layerIndex,
                                            string layerFullname,
                                            Action<Action, object> prepareAction,
                                            object prepareActionArg,
                                            IEnumerator iterate,
                                            Action<Animator, object> afterAction,
                                            object afterActionArg)
    {
        // The supplied component hosts the coroutine, so the whole sequence stops if that
        // component's object is deactivated or destroyed.
        monoBehaviour.StartCoroutine(
                                     AnimatorExt.etorDisplayWithPrepare(animator,
                                                                        triggerName,
                                                                        layerIndex,
                                                                        layerFullname,
                                                                        prepareAction,
                                                                        prepareActionArg,
                                                                        iterate,
                                                                        afterAction,
                                                                        afterActionArg)
                                    );
    }



    /// <summary>
    /// 準備アクションが完了して、遷移が完了している場合はやることをやるEnumerator
    /// </summary>
    /// <param name="triggerName">開始トリガー名</param>
    /// <param name="layerFullname">対象になるレイヤーのフルパス名</param>
    /// <param name="prepareAction">描画を実行するために必要な用意の作成アクション</param>
    /// <param name="prepareActionArg">prepareAction の引数</param>
    /// <param name="iterate">描画中に毎フレーム呼んでほしいもの(常に成功していること)</param>
    /// <param name="afterAction">遷移が完了した際に実行する処理</param>
    /// <param name="afterActionArg">afterAction の引数</param>
    static IEnumerator etorDisplayWithPrepare(Animator animator, string triggerName, int layerIndex, string layerFullname, Action<Action, object> prepareAction, object prepareActionArg, IEnumerator iterate, Action<Animator, object> afterAction, object afterActionArg)
    {
        // 準備
        if (prepareAction != null) {
            // This calls the two-argument overload and forwards its yields by hand, so the wait
            // for the prepare callback runs inside this coroutine before the trigger fires.
            IEnumerator prepare = etorDisplayWithPrepare (prepareAction, prepareActionArg);
            while (prepare.MoveNext()) {
                yield return prepare.Current;
            }
        }

        // トリガー発動
        animator.SetTrigger(triggerName);
        // Waiting one frame after SetTrigger lets the animator begin the transition before the
        // state checks start.
        yield return 0;

        // ループ
        int nameHash = Animator.StringToHash(layerFullname);
        // Both flags are captured by the queued lambda. They are written during LateUpdate and
        // read when this coroutine next resumes.
        bool isPlaying = true;
        bool isDoneOnAnimationEnd = false;
        // Wrapping afterAction with its argument lets the queued lambda call it through its object
        // parameter, and a null afterAction makes the end do nothing.
        Action onAnimationEnd = ()=> {
            if (afterAction != null) afterAction (animator, afterActionArg);
        };
        // One check is queued per frame. Coroutines resume before LateUpdate, so each check runs
        // later in the same frame and the loop sees its result after the next yield.
        while (isPlaying) {
            LateUpdaterArg1.Instance.AddAction (
            (object arg) => {
                // This means nameHash == hash, so layerFullname must be a full state path such as
                // "Base Layer.Open" to match fullPathHash. The loop continues only while the layer
                // is in that state or moving to it.
                isPlaying = ( (nameHash != animator.GetNameHashImmediatly(layerIndex)) == false );
                // The flag limits afterAction to a single call, on the first check that finds the
                // state no longer matches.
                if ( (isPlaying == false) && (isDoneOnAnimationEnd == false) ) {
                    ( (Action)arg ).Invoke ();
                    isDoneOnAnimationEnd = true;
                }
            }, onAnimationEnd );

            // iterate is advanced once per frame and its result is ignored, so running out neither
            // ends the loop nor restarts it.
            if (iterate != null && iterate.MoveNext()) {
            }
            yield return 0;
        }

        yield break;
    }

    /// <summary>
    /// 準備コルーチン
    /// </summary>
    static IEnumerator etorDisplayWithPrepare(Action<Action, object> prepareAction, object prepareActionArg)
    {
        // 準備が完了するとtrueになる
        bool isCompleted = false;

        // 準備完了アクションの作成
        Action onComplete = () => {
            // prepareAction receives this as its completion callback. If it calls it during
            // Invoke, the wait below never yields.
            isCompleted = true;
        };

        // 準備処理の実行
        prepareAction.Invoke(onComplete, prepareActionArg);

        // 準備完了を待つ
        while (!isCompleted) {
            // The wait polls once per frame, so if the callback is never called the trigger is
            // never set.
            yield return 0;
        }
    }
}
