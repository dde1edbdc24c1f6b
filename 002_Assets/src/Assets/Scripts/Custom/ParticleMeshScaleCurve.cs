/*
 * Scales the mesh drawn by a mesh-mode particle renderer over time with three per-axis curves.
 * Awake swaps in a private copy of the renderer's mesh and keeps its original vertices; OnEnable
 * records when emission begins after the start delay; each Update turns elapsed time into a
 * fraction of the start lifetime, evaluates the curves there and, only when the scale changed,
 * rebuilds vertices from the originals so scaling never compounds.
 */
using UnityEngine;

public class ParticleMeshScaleCurve : MonoBehaviour {
    public AnimationCurve scaleX = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public AnimationCurve scaleY = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public AnimationCurve scaleZ = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
	private MeshRenderer MeshRendererCP;
    private MeshFilter MeshFilterCP;
	private Mesh mesh;		 // メッシュデータ
	private Vector3[] vertices; 	 // 頂点座標群

    private Vector3[] originalVertices;
	
	private ParticleSystemRenderer ParticleSystemRendererCP;
    private ParticleSystem ParticleSystemCP;

    private float startTime;
    private Vector3 scale = Vector3.one;
    private Vector3 preScale = Vector3.one;
	
	void Awake(){
        ParticleSystemCP = GetComponent<ParticleSystem>();
		ParticleSystemRendererCP = GetComponent<ParticleSystemRenderer>();
		// Copying keeps the shared mesh asset, and other renderers using it, unmodified.
		mesh = Instantiate(ParticleSystemRendererCP.mesh) as Mesh;		 // 本体をコピってインスタンスを作っておく
		ParticleSystemRendererCP.mesh = mesh;						 // メッシュをセット


        originalVertices = new Vector3[mesh.vertices.Length];		 // 頂点数分の配列を作成
		vertices = new Vector3[mesh.vertices.Length];		 // 頂点数分の配列を作成

		for (int i=0; i<mesh.vertices.Length; i++) {
            originalVertices[i] = new Vector3(mesh.vertices[i].x, mesh.vertices[i].y, mesh.vertices[i].z);  // 全ての頂点データをコピー
		}
	}

    void OnEnable()
    {
        startTime = Time.time + ParticleSystemCP.startDelay;
    }

    void Update()
    {
        // Example: startDelay 0.5 and startLifetime 2, then 1.5 s after enabling gives (1.5 - 0.5)
        // / 2 = 0.5 on the curves.
        var currentTime = (Time.time - startTime) / ParticleSystemCP.startLifetime;

        scale = new Vector3(
					scaleX.Evaluate(currentTime),
					scaleY.Evaluate(currentTime),
					scaleZ.Evaluate(currentTime)
				);
						
		if(scale==preScale) 	return;
		for (int i=0; i<originalVertices.Length; i++) {
            vertices[i] = new Vector3(originalVertices[i].x, originalVertices[i].y, originalVertices[i].z);
            vertices[i].Scale(scale);
            mesh.vertices = vertices;
        }
        preScale = scale;
    }
}
