/*
 * Moves the player either by clicking a point, which becomes a NavMeshAgent destination, or by
 * arrow keys that move and turn the transform directly. The mode is read from ControllerType each
 * frame, and the Animator's SPEED float is fed from whichever movement source is active.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class PlayerController : MonoBehaviour
{
    private NavMeshAgent m_navMeshAgent;
    private Animator m_animator;
    
    /// <summary>
    /// Read every frame, so changing it during play switches modes at once.
    /// </summary>
    [SerializeField]
    private ControllType ControllerType = ControllType.Mouse;

    [SerializeField]
    private float Speed = 5f;   //インスペクタ上で指定できる移動速度

    [SerializeField]
    private float AngularSpeed = 180f; //インスペクタ上で指定できる回転速度

    
    /// <summary>
    /// Holds the last clicked hit point, written only in Mouse mode.
    /// </summary>
    private Vector3 m_navTargetPos = Vector3.zero;

    public enum ControllType
    {
        Mouse,
        Key
    }

    // Use this for initialization
    void Start ()
    {
        m_navMeshAgent = GetComponent<NavMeshAgent>();

        m_animator = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update ()
	{
        if(ControllerType == ControllType.Mouse)
        {
            // Only the frame in which the left button goes down counts, so holding it does not
            // re-path.
            if (Input.GetMouseButtonDown(0))
            {
                //レイの作成用変数を生成。マウスのクリック位置。メインカメラからクリックしたオブジェクトまでの
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                //レイコライダーの生成
                RaycastHit hit = new RaycastHit();

                //マウスのクリック位置から飛ばしたレイがコライダーに当たったか
                if (Physics.Raycast(ray, out hit))
                {
                    //どのコライダーがクリックされたのかを取得し、クリック位置を代入
                    m_navTargetPos = hit.point;

                    //コンポーネントのパスステータスが無効でなければ（along the paths・path：パス道筋）
                    if (m_navMeshAgent.pathStatus != NavMeshPathStatus.PathInvalid)
                    {
                        //クリック先を目的地にする
                        m_navMeshAgent.SetDestination(m_navTargetPos);
                    }
                }
            }
        }

        // Key mode moves the transform directly instead of steering through the NavMeshAgent, so
        // the agent's velocity stays near zero; SPEED takes this speed instead.
        float keySpeed = 0f;

        //もしコントロールタイプがマウスじゃなくて、キーのとき
        if (ControllerType == ControllType.Key)
        {
            //方向ベクトル
            //もしも上方向に進む
            if (Input.GetKey(KeyCode.UpArrow))
            {
                // Scaled by Time.deltaTime so that Speed is in units per second; Up wins when both
                // Up and Down are held.
                transform.position += transform.forward * Speed * Time.deltaTime;
                keySpeed = Speed;
            }
            else if(Input.GetKey(KeyCode.DownArrow))
            {
                transform.position -= transform.forward * Speed * Time.deltaTime;
                keySpeed = Speed;
            }

            //視点ベクトル
            Vector3 rotation = transform.rotation.eulerAngles;

            // At the default 180, holding a key for one second turns the player half a circle.
            if(Input.GetKey(KeyCode.LeftArrow))
            {
                rotation.y -= AngularSpeed * Time.deltaTime;
            }
            else if(Input.GetKey(KeyCode.RightArrow))
            {
                rotation.y += AngularSpeed * Time.deltaTime;
            }

            // Only the yaw changes, but the rotation is rebuilt from all three Euler angles, so
            // any pitch or roll carries over.
            transform.rotation = Quaternion.Euler(rotation);
        }

        //walk animation
        //プレイヤーの移動スピード向きを取得して代入
        m_animator.SetFloat("SPEED", ControllerType == ControllType.Key ? keySpeed : m_navMeshAgent.velocity.magnitude);
    }

    /// <summary>
    /// Returns a constant 0.
    /// </summary>
    public float GetStrength() => 0f;
}
