/*
 * Moves a dropped item in three phases. It flies with a decaying velocity until its physics body
 * settles, waits a set delay, then turns off gravity and homes in on a target point with rising
 * speed. Subclasses supply the target, an early-destroy check and a hook at the start of homing.
 * Leaving for another world destroys the item.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class DropItem : BattleBehaviour
{
    private enum State
    {
        Drop,
        Wait,
        Move,
    }

    private DropItemSetting _setting;
    private AISetting _aiSetting;
    private Vector3 _velocity;
    private float _delayFinishTime;
    private State _state;

    public Vector3 velocity
    {
        set
        {
            _velocity = value;
        }
    }

    protected override void OnInit()
    {
        _setting = context.setting.dropItem;
        _aiSetting = context.setting.AI;
        context.OnMoveAnotherWorld += OnMoveAnotherWorld;
        _state = State.Drop;
    }

    private void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {

    }

    private void Update()
    {
        if (ShouldDestroy())
        {
            Destroy();
            return;
        }

        switch (_state)
        {
            case State.Drop: Dropping(); break;
            case State.Wait: Waiting(); break;
            case State.Move: Moving(); break;
        }
    }

    protected virtual bool ShouldDestroy()
    {
        return false;
    }

    private void Dropping()
    {
        // This own _velocity is added on top of the physics motion and shrinks by
        // dropDecreaseVelocityRate per second; with a rate of 2 at 60 fps it loses about 3% each
        // frame.
        if (rigidbody2D.velocity.sqrMagnitude > _aiSetting.velocityEpsilon)
        {
            _velocity -= _velocity * _setting.dropDecreaseVelocityRate * Time.deltaTime;
            transform.position += _velocity * Time.deltaTime;
        }
        else
        {
            _delayFinishTime = Time.time + _setting.delayTime;
            _state = State.Wait;
        }
    }

    private void Waiting()
    {
        if(_delayFinishTime > Time.time)
        {
            return;
        }

        OnStartMoving();
        rigidbody2D.gravityScale = 0;
        _velocity = Vector3.zero;
        _state = State.Move;
    }

    protected virtual void OnStartMoving()
    {

    }

    private void Moving()
    {
        Vector3 target = GetTargetPosition();
        Vector3 diff = target - transform.position;
        // Speed grows by moveAcceleration each second, while the direction is re-aimed every
        // frame.
        float speed = _velocity.magnitude + _setting.moveAcceleration * Time.deltaTime;
        _velocity = diff.normalized * speed;
        transform.position += _velocity * Time.deltaTime;
    }

    protected virtual Vector3 GetTargetPosition()
    {
        return Vector3.zero;
    }

    protected virtual void OnMoveAnotherWorld()
    {
        Destroy();
    }

    protected void Destroy()
    {
        Object.Destroy(gameObject);
        // Object.Destroy takes effect at the end of the frame, so unsubscribing afterwards still
        // runs.
        context.OnMoveAnotherWorld -= OnMoveAnotherWorld;
    }
}
