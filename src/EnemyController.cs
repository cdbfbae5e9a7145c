/*
 * Drives an enemy through a three-state loop of patrolling, chasing and attacking, using a
 * NavMeshAgent for movement and Animator triggers for animation. Update sends each frame to the
 * handler for the current routine. A handler that detects a distance or view-angle condition
 * records a reason and calls ChangeRoutine. ChangeRoutine picks the next routine from the current
 * one plus that reason, then passes it to StartRoutine, which sets the animation, the agent speed
 * and, for patrol, the nearest waypoint. Patrol and Chase read Player, and Patrol indexes
 * PatrolRoot.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Unity adds a NavMeshAgent when this component is attached, so the GetComponent in Start finds
/// one; the Animator is fetched the same way but is not forced to exist.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class EnemyController : MonoBehaviour
{
    //インスペクタ上で指定できるようにしておく
    [SerializeField]
    private Transform Player;   //プレイヤーのウトランスフォーム
    /// <summary>
    /// Must hold at least one point; Patrol indexes it with no length check.
    /// </summary>
    [SerializeField]
    private Transform[] PatrolRoot; //敵の巡回ポイントをTransform[配列]で取得して格納する
    
    //NavMeshAgentコンポーネント
    private NavMeshAgent m_navMeshAgent;

    //アニメーター
    private Animator m_animator;

    //アニメーション用のトリガーのアニメーションパラメータの名前
    private const string kAnimatorParamWalk = "WALK";
    /// <summary>
    /// These strings must match the trigger parameter names defined on the Animator Controller.
    /// </summary>
    private const string kAnimatorParamRun = "RUN";
    private const string kAnimatorParamAttack = "ATTACK";
    
    //インスペクタ上で指定可能な敵のステータス
    [SerializeField]
    private float WalkSpeed   = 1f; //徘徊する移動速度
    /// <summary>
    /// WalkSpeed and RunSpeed reach the agent only through StartRoutine, at a routine change.
    /// </summary>
    [SerializeField]
    private float RunSpeed    = 4f; //追跡する移動速度
    [SerializeField]
    private float AttackRange = 1f; //攻撃可能な距離
    
    /// <summary>
    /// The find distance (5) is smaller than the lose distance (10), so a player spotted at 4.9
    /// units stays chased until at least 10 units away, and the enemy does not flicker between
    /// patrol and chase at a single boundary.
    /// </summary>
    [SerializeField]
    private float DistanceToFindEnemies      = 5f;  //この敵が見てる前方にプレイヤーがこの距離で入ってきたら、巡回からプレイヤー追跡に移行する
    [SerializeField]
    private float DistanceToLoseSightOfEnemies = 10f; //プレイヤーを追跡してきて敵が見てる前方にプレイヤーがこの距離から出ていったら見失い、巡回に移行する
    /// <summary>
    /// Compared against Vector3.Angle, which runs from 0 to 180, so the default 90 accepts anything
    /// in front of the enemy, a 180-degree cone in total.
    /// </summary>
    [SerializeField]
    private float FieldOfView= 90f; //ルーチン変更に使用する視界の角度
    
    //敵の状態を保存する変数
    private RoutineType m_routine  = RoutineType.Patrol;
    /// <summary>
    /// Each handler sets this just before calling ChangeRoutine, which reads it to choose the next
    /// routine.
    /// </summary>
    private ReasonForChange m_reasonForChange = ReasonForChange.Far;    //ルーチン変更の動機「近い」「遠い」「攻撃をくらった」を管理する
    
    /// <summary>
    /// Only assigned in StartRoutine, and the Attack case leaves it as it was, so while attacking
    /// the agent keeps the speed from the chase.
    /// </summary>
    private float m_moveSpeed      = 1f;    //移動速度
    /// <summary>
    /// A negative value marks a start index that has been chosen but not yet reached, and Patrol
    /// flips its sign instead of incrementing it. The initial -1 therefore becomes 1, so the first
    /// waypoint visited is index 1 when there are at least two. Because -0 is 0, a nearest waypoint
    /// of index 0 is stored as plain 0 and treated as the current target.
    /// </summary>
    private int   m_patrolRootNo = -1;     //現在の移動先の巡回ポイントの番号。配列の番号が0〜2なので-1は配列にない実質何もない、つまり問題が起きないように使用する時は絶対値をとる
    
    /// <summary>
    /// ルーチン変更のトリガーとして使用するのに場合分けをしやすくするための列挙型
    /// </summary>
    private enum ReasonForChange
    {
        Near,   //攻撃可能な距離が近い
        Far,    //攻撃可能な距離が遠い
        Damage  //攻撃を受けた
    }
    
    /// <summary>
    /// 敵の状態。「徘徊」「追跡」「攻撃」
    /// </summary>
    public enum RoutineType
    {
        /// <summary>
        /// 徘徊
        /// </summary>
        Patrol,

        /// <summary>
        /// 追跡
        /// </summary>
        Chase,

        /// <summary>
        /// 攻撃
        /// </summary>
        Attack
    }

    // Use this for initialization
    void Start ()
    {
        //アニメーションコンポーネントの取得
        m_animator = GetComponent<Animator>();

        //NavMeshAgentの参照を入れる
        m_navMeshAgent = GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// Each frame runs exactly one handler, and a routine change made inside it takes effect at the
    /// next frame's dispatch.
    /// </summary>
    void Update()
    {
        Debug.Log(m_routine.ToString());
        //敵の状態で振り分け
        switch (m_routine)
        {
            //徘徊
            case RoutineType.Patrol:
                // Moves to Chase when the player is within DistanceToFindEnemies and inside
                // FieldOfView.
                Patrol();
                break;

            //追跡
            case RoutineType.Chase:
                // Switches to Patrol at DistanceToLoseSightOfEnemies or more and to Attack at
                // AttackRange or less; otherwise it re-targets the player's current position.
                Chase();
                break;

            //攻撃
            case RoutineType.Attack:
                // Returns to Chase once the player is beyond AttackRange; otherwise it replays the
                // attack trigger and faces the player each time the Attack state passes
                // normalizedTime 1.
                Attack();
                break;
        }
    }

    /// <summary>
    /// 敵の巡回行動の動きを担当するメソッド
    /// </summary>
    void Patrol()
    {
        //プレイヤーの方向へ巡回先の指定をして巡回先が指定されたか
        if (m_navMeshAgent.pathStatus != NavMeshPathStatus.PathInvalid)
        {
            //プレイヤーへのベクトル（プレイヤーがいる位置と敵がいる位置を引く）
            var direction = Player.position - transform.position;

            //敵の正面方向とプレイヤーへのベクトルの角度を取得
            float angle = Vector3.Angle(direction, transform.forward);

            //プレイヤーと敵の距離がDistanceToFindEnemies以下か。視界内FieldOfViewより小さい場合
            if (Vector3.Distance(transform.position, Player.position) < DistanceToFindEnemies && angle < FieldOfView)
            {
                //近い判定を代入してルーチン変更を求める
                m_reasonForChange = ReasonForChange.Near;
                
                //ルーチン変更を求める
                m_routine = ChangeRoutine();
            }
            else
            {
                //巡回先が未指定か、巡回先に到着したか
                if (m_patrolRootNo < 0 || Vector3.Distance(transform.position, PatrolRoot[m_patrolRootNo].position) < 1f)
                {
                    //使用するのはプラスの値だけ
                    if (m_patrolRootNo < 0)
                    {
                        // Turns the index stored as -i by StartRoutine, or the initial -1, into i,
                        // so the enemy first heads for the waypoint chosen there; for example -2
                        // becomes 2.
                        m_patrolRootNo *= -1;
                    }
                    else
                    {
                        //巡回先の番号をカウントアップ
                        m_patrolRootNo++;
                    }

                    //カウントした番号が巡回ポイントの限界値と同じ、またはそれより大きい
                    if (m_patrolRootNo >= PatrolRoot.Length)
                    {
                        //巡回先の最初の順路
                        m_patrolRootNo = 0;
                    }

                    //アニメーション再生
                    m_animator.SetTrigger(kAnimatorParamWalk);
                }

                //指定された巡回先へ移動する
                m_navMeshAgent.SetDestination(PatrolRoot[m_patrolRootNo].position);
            }
        }
    }

    /// <summary>
    /// 敵の追跡行動の動きを担当するメソッド
    /// </summary>
    void Chase()
    {
        //プレイヤーを追跡するパスが見つかったか
        if (m_navMeshAgent.pathStatus != NavMeshPathStatus.PathInvalid)
        {
            //プレイヤーと敵の距離を求める
            var distance = Vector3.Distance(transform.position, Player.position);

            //DistanceToLoseSightOfEnemiesより距離が遠くなったら、巡回モードへ切り替える
            if (distance >= DistanceToLoseSightOfEnemies)
            {
                //遠いの判定を代入してルーチン変更を求める
                m_reasonForChange = ReasonForChange.Far;

                //ルーチン変更を求める
                m_routine = ChangeRoutine();
            }
            //攻撃可能な間合いに入ったら、攻撃モードへ切り替える
            else if (distance <= AttackRange)
            {
                //近いの判定を代入してルーチン変更を求める
                m_reasonForChange = ReasonForChange.Near;

                //ルーチン変更を求める
                m_routine = ChangeRoutine();
            }
            else
            {
                //プレイヤーの方角へ歩く
                m_navMeshAgent.SetDestination(Player.position);
            }
        }
    }

    /// <summary>
    /// 敵の攻撃行動の動きを担当するメソッド
    /// </summary>
    void Attack()
    {
        //プレイヤーと敵の距離を求める
        var distance = Vector3.Distance(transform.position, Player.position);

        //攻撃対象が攻撃範囲外へ抜けたら、追跡モードへ切り替える
        if (distance > AttackRange)
        {
            //遠いの判定を代入してルーチン変更を求める
            m_reasonForChange = ReasonForChange.Far;

            //ルーチンを求める
            m_routine = ChangeRoutine();
        }
        //現在のアニメーションの再生が一周したか
        else if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0)
        {
            //アニメーションの名前が攻撃か
            if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            {
                //再度指定されていたアニメーション再生
                m_animator.SetTrigger(kAnimatorParamAttack);

                //攻撃のたびにプレイヤーへ向きを変える
                transform.LookAt(Player);
            }
        }
    }

    /// <summary>
    /// 敵のルーチン行動の状態を変更して、変更後の行動状態を返すメソッド
    /// </summary>
    /// <returns>敵の現在の行動状態</returns>
    public RoutineType ChangeRoutine()
    {
        //行動状態の一時変数を現在の行動状態で初期化
        RoutineType routine = m_routine;

        // The result starts as the current routine, so a reason with no matching branch leaves it
        // unchanged; for example, Patrol with Far stays Patrol. StartRoutine still runs in that
        // case and replays the trigger.
        switch (m_routine)
        {
            //現在の行動状態が巡回のとき
            case RoutineType.Patrol:
                //ルーチン変更の動機が近いのとき
                if (m_reasonForChange == ReasonForChange.Near)
                {
                    //行動状態の一時変数は追跡に変更
                    routine = RoutineType.Chase;
                }

                break;

            //現在の行動状態が追跡のとき
            case RoutineType.Chase:
                //ルーチン変更の動機が遠いとき
                if (m_reasonForChange == ReasonForChange.Far)
                {
                    //行動状態の一時変数は巡回に変更
                    routine = RoutineType.Patrol;
                }
                //ルーチン変更の動機が近いとき
                else if (m_reasonForChange == ReasonForChange.Near)
                {
                    //行動状態の一時変数は攻撃に変更
                    routine = RoutineType.Attack;
                }

                // Chase is the only routine with two exits: Far goes back to Patrol and Near goes
                // on to Attack.
                break;

            //現在の敵の行動状態が攻撃のとき
            case RoutineType.Attack:
                //ルーチン変更の動機が遠いとき
                if (m_reasonForChange == ReasonForChange.Far)
                {
                    //行動状態の一時変数は追跡に変更
                    routine = RoutineType.Chase;

                }

                // Attack falls back only to Chase, never straight to Patrol.
                break;
        }

        //敵の現在の行動状態を開始
        StartRoutine(routine);

        //変更された敵の行動状態を返す
        return routine;
    }

    /// <summary>
    /// ChangeRoutineで変更した敵の行動状態を開始するメソッド
    /// </summary>
    /// <param name="value">敵の現在の行動状態</param>
    void StartRoutine(RoutineType value)
    {
        //valueで指定された敵の行動状態で振り分ける
        switch (value)
        {
            //巡回の場合
            case RoutineType.Patrol:
                //巡回アニメーションの再生
                m_animator.SetTrigger(kAnimatorParamWalk);

                //巡回モーションの移動速度代入
                m_moveSpeed = WalkSpeed;

                //巡回ポイントまでの最短距離の一時変数をfloatの最大値で初期化
                var minDistance = float.MaxValue;

                //巡回先を一周する繰り返し文
                for (int i = 0; i < PatrolRoot.Length; i++)
                {
                    //敵と巡回先の距離を求める
                    var distance = Vector3.Distance(transform.position, PatrolRoot[i].position);

                    //敵から巡回ポイントまでの距離が前ループより近かったら
                    if (distance < minDistance)
                    {
                        //敵から巡回先までの距離を新しい距離で更新する
                        minDistance = distance;

                        //0～2の範囲の番号から-0～-2へ変わる
                        m_patrolRootNo = -i;
                    }
                }

                // With waypoints at distances 6, 3 and 8, minDistance drops to 6 and then to 3, so
                // m_patrolRootNo ends as -1, which Patrol later flips to 1. The strict less-than
                // keeps the earlier index on a tie.
                break;

            //追跡の場合
            case RoutineType.Chase:
                //追尾アニメーションの再生
                m_animator.SetTrigger(kAnimatorParamRun);

                //追跡モードの移動速度を代入
                m_moveSpeed = RunSpeed;

                // Only the trigger and the speed change here, because Chase sets the destination
                // itself every frame.
                break;

            //攻撃の場合
            case RoutineType.Attack:
                //攻撃アニメーションの再生
                m_animator.SetTrigger(kAnimatorParamAttack);

                //攻撃の最初にプレイヤーに振り向く
                transform.LookAt(Player);

                // The Attack case keeps m_moveSpeed from the previous routine.
                break;
        }

        //敵の移動速度の代入
        m_navMeshAgent.speed = m_moveSpeed;
    }
}
