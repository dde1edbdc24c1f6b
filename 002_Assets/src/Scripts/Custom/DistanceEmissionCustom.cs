/*
 * Emits particles by distance travelled instead of by time: automatic emission is turned off, and
 * each Update adds the distance moved since last frame, emits floor(distance × emissionRate)
 * particles spread evenly along that step, and keeps the leftover distance. Each particle is
 * turned about axisOfRotation by the signed angle between meshDirection and the movement, both
 * projected onto the plane normal to that axis. Disabling restores automatic emission and clears
 * the system.
 */
#pragma warning disable 0219

using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(ParticleSystem))]
public class DistanceEmissionCustom : MonoBehaviour
{
	private Vector3 _lastPosition;
	private float _stashDistance;
	private int _emitCount;

	private int _particleCount;

	public Vector3 meshDirection = Vector3.right;
	public Vector3 axisOfRotation = Vector3.up;

	public bool rotateMesh;
	public float RotateMeshSpeed;

	void OnEnable ()
	{
		Init();
	}

	void Start ()
	{
		Init();
	}

	void Init(){
		particleSystem.enableEmission = false;

		//初期位置格納
		_lastPosition = transform.position;
	}

	void OnDisable ()
	{
		//最後に出てたパーティクルが残っちゃうので対処のため
		particleSystem.enableEmission = true;
		particleSystem.Clear (true);
	}

	void Update ()
	{
		//あとで使うので格納
		_particleCount = particleSystem.particleCount;

		//経過距離を算出
		var direction = transform.position - _lastPosition;
		// Example: emissionRate 10, a 0.25 move and 0.08 left over give 0.33, so 3 particles emit
		// and 0.03 carries over.
		_stashDistance += direction.magnitude;

		//出力するパーティクル数が定まった
		_emitCount = Mathf.FloorToInt (_stashDistance * particleSystem.emissionRate);

		//そして方向を求めるための計算色々
		var right = PanelProject (meshDirection, axisOfRotation);
		var arrow = PanelProject (direction, axisOfRotation);
		var angle = Vector3.Angle (right, arrow);
		var cross = Vector3.Cross (right, direction);

		// Vector3.Angle only returns 0 to 180, so the side of the axis the cross product falls on
		// supplies the sign.
		var sign = Vector3.Dot (cross, axisOfRotation);

		if (sign < 0)
		    angle *= -1;

		//メッシュファイルの回転
		if(rotateMesh && gameObject.activeSelf){
			var pRenderer = gameObject.GetComponent<ParticleSystemRenderer>();
			if(pRenderer.mesh != null){
				// Rotates the mesh vertices by RotateMeshSpeed degrees about meshDirection each
				// frame, so the rotation accumulates.
				pRenderer.mesh.vertices = RotateMesh(pRenderer.mesh.vertices, RotateMeshSpeed);
			}
		}

		//出現
		for (int i = 0; i < _emitCount; i++) {
			
			//パーティクルを作る
			var particle = new ParticleSystem.Particle ();
			
			//寿命は唯一の例外、発生器の設定は後から変えちゃだめ
			//シーン開始直後にパーティクルを書き出すと警告出るけども無視していいです
			var life = particleSystem.startLifetime;
			particle.lifetime = life;
			particle.startLifetime = life;
			
			//残り距離に応じて出現位置を変える
			particle.position = _lastPosition + direction * i / (float)_emitCount; 
			//後は設定値通り
			particle.size = particleSystem.startSize;
			particle.color = particleSystem.startColor;
			particle.velocity = Vector3.zero;
			
			particle.axisOfRotation = axisOfRotation;
			particle.rotation = angle;
			particle.angularVelocity = 0;
			
			particleSystem.Emit (particle);
		}
		
		//つべこべよこの細かい
		_stashDistance -= _emitCount / particleSystem.emissionRate;
		
		//最後の位置だけ入れ替える
		_lastPosition = transform.position;
	}



	Vector3 PanelProject (Vector3 v, Vector3 panelNormal)
	{
		// Removes the part along the normal, leaving the vector inside that plane.
		return v - Vector3.Project (v, panelNormal);
	}

	Vector3[] RotateMesh(Vector3[] org, float deg){
		
		var quaternion = Quaternion.AngleAxis(deg, meshDirection);
				
		Vector3[] vec = new Vector3[org.Length];
		
		for( int i=0 , len = org.Length ; i< len ; i++ ){
			vec[i] = quaternion * org[i];
		}
		
		return vec;
	}
}

#pragma warning restore 0219
