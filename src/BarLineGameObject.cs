/*
 * Animates one bar-line marker. Init copies the bar data with the voice delay applied and sets
 * three digit textures from the index. StartMoveGamebject shows the marker and tweens it linearly
 * to a fixed end point, with a duration taken from the bar's start time and GameManager.runSpeed.
 * FixedUpdate restarts the tween when runSpeed changes, and finishing the tween destroys this
 * GameObject.
 */
using UnityEngine;               
using DG.Tweening;
using UnityMidi;

public class BarLineGameObject : MonoBehaviour
{
    private Transform tra_root;

    public BarSimpleClass currentInfo;

    private Vector3 posEnd;

    private Vector3 Posstart;

    private float tempSpeed = 1;

    public void Init(Transform param, BarSimpleClass param1)
    {
        tra_root = param;

        currentInfo = new BarSimpleClass();

        currentInfo.index = param1.index;

        currentInfo.speed = param1.speed;

        // A negative delay can push startTime below zero, so it is clamped to 0.
        currentInfo.startTime = param1.startTime + GameManager.Instance.voiceSetInfo.delayTime;

        if (currentInfo.startTime < 0)
        {
            currentInfo.startTime = 0;
        }

        posEnd = new Vector3(GameManager.Instance.gameEndPos[4].position.x, GameManager.Instance.gameEndPos[4].position.y + 0.04f, GameManager.Instance.gameEndPos[4].position.z);

        Posstart = transform.parent.position;

        // These are the decimal digits of index: 372 gives one 3, two 7 and three 2. Child 0 shows
        // the last digit and child 2 the first, offset by 0.0975 per digit (2 gives 0.195).
        int one = param1.index / 100;

        int two = (param1.index - one * 100) / 10;

        int three = param1.index % 10;

        tra_root.localPosition = Vector3.zero;

        tra_root.localScale = Vector3.one * 0.18f;

        tra_root.GetChild(0).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.0975f * three, 0);

        tra_root.GetChild(1).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.0975f * two, 0);

        tra_root.GetChild(2).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.0975f * one, 0);
    }


    public void StartMoveGamebject()
    {
        tra_root.gameObject.Show();

        // A bar starting within float_moveTime of int_lastTime is placed part-way back from the
        // end. With 1 s left and moveTime 2, tempTime is 0.5 and the marker sits at the midpoint.
        if ((currentInfo.startTime - GameManager.Instance.int_lastTime) / 1000 <= GameManager.Instance.float_moveTime)
        {
            Vector3 tempLength = posEnd - Posstart;

            float tempTime = (float)((currentInfo.startTime - GameManager.Instance.int_lastTime) / 1000) / GameManager.Instance.float_moveTime;

            tra_root.position = posEnd - tempTime * tempLength;
        }


        GameObjectMove();
    }

    private void GameObjectMove()
    {
        tempSpeed = GameManager.Instance.runSpeed;

        // The duration is the seconds left divided by runSpeed: startTime 5000, CurrentTime 3000
        // and runSpeed 2 give 1 s.
        float tempValue = (float)(currentInfo.startTime / 1000 - MidiPlayer.GetInstance().CurrentTime / 1000f) / GameManager.Instance.runSpeed;

        tra_root.DOMove(posEnd, tempValue).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(MoveEnd);
    }

    private void MoveEnd()
    {
        Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        if (tempSpeed != GameManager.Instance.runSpeed)
        {
            tempSpeed = GameManager.Instance.runSpeed;

            // The old tween is removed before a new one starts from the current position.
            tra_root.DOKill();

            GameObjectMove();
        }
    }

}
