using UnityEngine;

/// <summary>
/// The player's dot. A touch that starts on it starts or resumes the game and makes it follow the
/// finger; letting go pauses. In gameplay, standing on a segment's collider (on the segments'
/// layer) loses, unless the Fly or ObstacleDestroy power-up is active.
/// </summary>
public class CharacterDot : SingletonPerScene<CharacterDot>
{
	public float m_touchRadius = 0.7f;
	public Camera m_camera;
	// The segments' layer: only their colliders are asked for, whatever lies over them.
	public int m_segmentsLayer = 8;

	public bool Moving { get; private set; }
	public Vector2 p_explodeVector { get; private set; }

	// Start position relative to the gameplay camera.
	private Vector3 m_cameraOffset;

	protected override void Awakened()
	{
		m_cameraOffset = transform.position - m_camera.transform.position;
	}

	void OnEnable()
	{
		InputManager.OnStartTouch += OnStartTouch;
		InputManager.OnTouchPositionChanged += OnTouchPositionChanged;
		InputManager.OnEndTouch += OnEndTouch;
		GameManager.OnResurrect += Spawn;
	}

	void OnDisable()
	{
		InputManager.OnStartTouch -= OnStartTouch;
		InputManager.OnTouchPositionChanged -= OnTouchPositionChanged;
		InputManager.OnEndTouch -= OnEndTouch;
		GameManager.OnResurrect -= Spawn;
	}

	/// <summary>
	/// Back at the start spot in front of the camera, still.
	/// </summary>
	public void Spawn()
	{
		transform.position = m_camera.transform.position + m_cameraOffset;
		Moving = false;
		p_explodeVector = Vector2.zero;
		GameManager.Instance.CharacterDotSpawned();
	}

	void OnStartTouch(Vector2 touchPos, Vector2 rawPos, Camera cam)
	{
		if (Vector2.Distance(cam.ScreenToWorldPoint(touchPos), transform.position) > m_touchRadius)
			return;

		E_GameState state = GameManager.Instance.GameState;
		if (state == E_GameState.BeforeGameplay)
			GameManager.Instance.StartGame();
		else if (state == E_GameState.Pause || state == E_GameState.Resurrect)
			GameManager.Instance.ResumeGame();
		else
			return;

		Moving = true;
	}

	void OnTouchPositionChanged(Vector2 touchPos, Camera cam)
	{
		if (!Moving)
			return;

		Vector3 oldPos = transform.position;
		Vector3 touchWorld = cam.ScreenToWorldPoint(touchPos);
		transform.position = new Vector3(touchWorld.x, touchWorld.y, oldPos.z);
		p_explodeVector = transform.position - oldPos;
	}

	void OnEndTouch(Vector2 touchPos, Camera cam)
	{
		if (!Moving)
			return;

		Moving = false;
		p_explodeVector = Vector2.zero;
		if (GameManager.Instance.GameState == E_GameState.Gameplay)
			GameManager.Instance.PauseGame();
	}

	void FixedUpdate()
	{
		if (GameManager.Instance.GameState != E_GameState.Gameplay)
			return;

		RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, Mathf.Infinity, 1 << m_segmentsLayer);
		if (!hit)
			return;

		Tile tile = hit.collider.GetComponentInParent<Tile>();
		if (tile == null || PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUp.Fly) || PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUp.ObstacleDestroy))
			return;

		Moving = false;
		// Per-segment hit count, kept like TilesManager's "Spawned" counts.
		PlayerPrefs.SetInt("Hit" + tile.m_id, PlayerPrefs.GetInt("Hit" + tile.m_id, 0) + 1);
		GameManager.Instance.HasLost();
	}
}
