/*
 * Flies this object to a local position with a DOTween move, then deals gimmick damage to a piece
 * and destroys itself. The first Init looks the piece up by id when the move ends. The second
 * turns the object along its path, treats the target as a cell of a 9 by 9 board, and spawns a
 * particle there before damaging that cell's piece.
 */
using DG.Tweening;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

public class ParticleFlyDamage : MonoBehaviour
{
    private string pieceId;
    private Piece Gim;
    private Vector3 posi;
    private int particle = 0;

    public void Init(Vector3 pos, string pId, Piece gim)
    {
        pieceId = pId;
        Gim = gim;
        transform.DOLocalMove(pos, 0.6f).SetEase(Ease.InOutCubic).OnComplete(DestroyProcess);
    }

    public void Init(Vector3 pos, Piece gim, int particleNum, float speed)
    {
        posi = pos;

        Vector3 p = new Vector3(transform.localPosition.x - pos.x, transform.localPosition.y - pos.y);

        int plus = 1;
        if (transform.localPosition.y > pos.y)
            plus = -1;

        float dd = Mathf.Sqrt(p.x * p.x + p.y * p.y);
        float sinn = p.x / dd;
        // Converts to degrees the arcsine of the horizontal share of the distance, with the sign
        // flipped when starting above the target; from (0,5) to (0,0) this gives 0, so the z turn
        // is 90.
        float rot = Mathf.Asin(sinn * plus) * 57.29578f;

        transform.gameObject.transform.DOLocalRotate(new Vector3(0, 0, rot + 90), speed / 6, RotateMode.Fast).SetEase(Ease.Linear);

        Gim = gim;
        particle = particleNum;

        transform.DOLocalMove(pos, speed).SetEase(Ease.Linear).OnComplete(DestroyProcess2);
    }

    private void DestroyProcess()
    {
        Piece rtPiece = PieceManager.GetPiece(pieceId);
        if (rtPiece)
            rtPiece.GimmickDamage(Gim);

        Destroy(gameObject);
    }

    private void DestroyProcess2()
    {
        if (posi.x >= 0 && posi.x < 9 && posi.y >= 0 && posi.y < 9)
        {
            // The cell index is x*9+y, so cell (2,3) reads slot 21.
            Piece pPiece = PieceManager.PieceMap[(int)posi.x * 9 + (int)posi.y];
            if (pPiece)
            {
                Debug.LogError(particle);
                PieceManager.action.InstantiateParticle(posi, particle, -5);
                pPiece.GimmickDamage(Gim);
            }
        }

        Destroy(gameObject);
    }
}
