/*
 * Runs a pooled enemy from level load to removal. LoadFromXml picks a pool type from the can_fly
 * and is_cave_enemy flags, places and configures each instance, then calls Deploy, which resets
 * physics and starts the fall watcher; GetXml writes the same attributes back out. A shield hit, a
 * weight or crate landing from above, or sinking below -30 all lead to Die, which plays the death
 * animation and waits for its completion callback before blinking and returning to the pool. An
 * enemy with CanFly that drops more than one unit instead leaves on a fixed diagonal and is
 * removed after four seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Spine;
using Spine.Unity;

public class Enemy : PoolableObject {

	/// <summary>
	/// Shared by every instance; GetXml and LoadFromXml both append to it, and only InitStaticData
	/// empties it.
	/// </summary>
	static List<Enemy> EnemyList 	= new List<Enemy>();

	public bool HorizontalMoveLock;		// This representes whether the movement of this crow is locked in horizontal direction relative to the world coordinate space
	/// <summary>
	/// Die acts only from Idle, the death path then moves Hurt to Dead, and FlyAway is a separate
	/// exit that Die ignores.
	/// </summary>
	public enum State
	{
		Idle			= 0,
		Hurt			= 1,
		FlyAway			= 2,
		Dead			= 3
	}

	State MyState;
	/// <summary>
	/// Velocity applied by hand in Update while flying away, since the Rigidbody2D is no longer
	/// simulated then.
	/// </summary>
	Vector3 FlyV;

	public bool CanFly; // This will enable the enemy to fly away in random direction after collision with the player

	// Spine-related
	[SpineAnimation]
	public string IdleAnimation;
	[SpineAnimation]
	public string FallAnimation;
	[SpineAnimation]
	public string DieAnimation;
	SkeletonAnimation SA;

	public bool IsCaveEnemy;

	bool IsInit = false;

	public static void InitStaticData()
	{
		// Empties the shared list that both GetXml and LoadFromXml append to.
		EnemyList.Clear();
	}

	void Awake()
	{
	}

	void Init()
	{
		// The guard keeps the Complete handler from being subscribed again each time a pooled
		// instance is redeployed.
		if( true == IsInit )
			return;

		SA = transform.Find("Character").GetComponent<SkeletonAnimation>();
		SA.state.Complete += SkelanimEndCBFunc;

		IsInit = true;
	}

	void Update()
	{
		if( MyState == State.FlyAway )
		{
			// Moves by transform because FlyAway turned physics off.
			MyTransform.position += FlyV * Time.deltaTime;
		}
		else if( MyTransform )
		{
			// Die does nothing unless the state is Idle, so this check can run every frame without
			// restarting the death sequence.
			if( MyTransform.position.y < -30f )
				Die();
		}
	}

	public override void OnDisable()
	{
		StopAllCoroutines();
		base.OnDisable();
	}

	public void Deploy( bool canFly )
	{
		SetState(State.Idle);
		// CanFly is read only in CheckForFall, where it turns a drop into a fly-away.
		CanFly = canFly;

		if( false == IsInit )
			Init();

		// Reset graphic rendering
		transform.Find("Character").GetComponent<MeshRenderer>().enabled = true;

		// Enable collider
		MyTransform.GetComponent<CircleCollider2D>().enabled = true;

		// Unfreeze/enable Rigidbody
		MyTransform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
		// Undoes what FlyAway switched off, so a pooled instance that left flying is physical
		// again.
		MyTransform.GetComponent<Rigidbody2D>().simulated = true;

		SA.state.SetAnimation(0, IdleAnimation, true);

		StartCoroutine("CheckForFall");
	}

	void SetState( State state )
	{
		// Dead is accepted only after Hurt; any other request is logged and the state stays as it
		// was.
		if( state == State.Dead && MyState != State.Hurt )
		{
			Debug.LogError("ERRRRORRRR !!!!");
			return;
		}

		MyState = state;
	}

	IEnumerator CheckForFall()
	{
		// The reference height is taken before the 0.5 s wait, so movement during that wait
		// counts: starting at y 5, the loop ends once y drops below 4.
		float prev_posY = MyTransform.position.y;
		yield return new WaitForSeconds(0.5f);

		while( true )
		{
			if( prev_posY - MyTransform.position.y > 1f )
				break;

			yield return null;
		}

		// If this enemy can fly
		if( CanFly )
		{	
			SA.state.SetAnimation(0, FallAnimation, true);
			// Without CanFly the coroutine simply ends and the enemy keeps falling until Update
			// kills it below -30.
			FlyAway();
		}
	}

	public void Die()
	{
		// Only an idle enemy dies, so repeated hits or a hit during fly-away neither start a
		// second Disappear nor count the mission twice.
		if( MyState == State.Idle )
		{
			GameManager.Instance.UpdateMissionStatus(MissionID.KillEnemy , 1f);
			StartCoroutine( Disappear() );
		}
	}

	void FlyAway()
	{
		GameManager.Instance.UpdateMissionStatus(MissionID.KillEnemy , 1f);
		SetState(State.FlyAway);

		// Initial velocity of flying
		FlyV = new Vector3(-1f, 1f, 0f).normalized * 20f;

		// Disable collider
		MyTransform.GetComponent<CircleCollider2D>().enabled = false;

		// Freeze/disable Rigidbody
		MyTransform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
		MyTransform.GetComponent<Rigidbody2D>().simulated = false;

		StartCoroutine( RemoveAfter(4f) );
	}

	IEnumerator Disappear()
	{
		// Stopped so a fall during the death animation cannot also trigger FlyAway.
		StopCoroutine("CheckForFall");

		// Set state transition first
		SetState(State.Hurt);

		// Hide collider first !
		GetComponent<CircleCollider2D>().enabled = false;	// Just turn-off collision forever temporariliy..

		// Set opted parameters of Rigidbody2D
		GetComponent<Rigidbody2D>().constraints |= RigidbodyConstraints2D.FreezePositionX;
		GetComponent<Rigidbody2D>().constraints |= RigidbodyConstraints2D.FreezePositionY;

		// Apply spine animation
		SA.state.SetAnimation(0, DieAnimation, false);

		// Show short sword-slasing particle effect somewhere
		GameObject pfxObj = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.PFX_LS_EnemyKill);
		pfxObj.transform.position = MyTransform.position + new Vector3(0f, 0f, -0.1f);
		pfxObj.GetComponent<CFX_AutoDestructShuriken>().Deploy();

		// Waits for SkelanimEndCBFunc to set Dead when the non-looping DieAnimation completes.
		while( MyState == State.Hurt )
			yield return null;

		// Blink renderer just before removal
		MeshRenderer mR = transform.Find("Character").GetComponent<MeshRenderer>();
		// Four off/on cycles of 0.1 s each, so the blink takes 0.8 s before removal.
		for( int i = 0 ; i < 4 ; i++ )
		{
			mR.enabled = false;
			yield return new WaitForSeconds(0.1f);

			mR.enabled = true;
			yield return new WaitForSeconds(0.1f);
		}

		GenericObjectCleaner.Instance.RemoveObject(this.gameObject);
		ReturnToPool();
	}

	IEnumerator RemoveAfter(float delay)
	{
		yield return new WaitForSeconds(delay);

		GenericObjectCleaner.Instance.RemoveObject(this.gameObject);
		ReturnToPool();
	}

	void SkelanimEndCBFunc( TrackEntry tE )
	{
		// Matching by name means any completed animation that shares DieAnimation's name ends the
		// wait in Disappear.
		if( tE.Animation.name == DieAnimation )
			SetState (State.Dead);
	}
	
	public static XmlElement GetXml(XmlDocument doc, Transform enemiesRoot)
	{
		XmlElement N = doc.CreateElement("enemy_list");

		// Only direct children that carry an Enemy component are collected.
		foreach( Transform enemyT in enemiesRoot )
		{
			Enemy eScript = enemyT.GetComponent<Enemy>();
			// Skip if no crow found
			if( eScript == null )
				continue;

			EnemyList.Add(eScript);
		}

		N.SetAttribute("count", EnemyList.Count.ToString());

		foreach( Enemy E in EnemyList )
		{
			XmlElement enemyNode = (XmlElement)N.AppendChild( doc.CreateElement("enemy") );

			// Each coordinate uses three decimals with an invariant dot, so x 1.23456, y -2, z 0
			// becomes "1.235,-2.000,0.000".
			enemyNode.SetAttribute("pos", string.Format(CultureInfo.InvariantCulture, "{0:0.000}",E.transform.position.x) +
										  "," +
										  string.Format(CultureInfo.InvariantCulture, "{0:0.000}",E.transform.position.y) +
										  "," +
										  string.Format(CultureInfo.InvariantCulture, "{0:0.000}",E.transform.position.z) );

			enemyNode.SetAttribute("horz_move_lock", E.HorizontalMoveLock==false? "0" : "1");
			enemyNode.SetAttribute("gravity_scale", E.GetComponent<Rigidbody2D>().gravityScale.ToString(CultureInfo.InvariantCulture));

			// Set flags
			if( E.CanFly )
				enemyNode.SetAttribute("can_fly", "1");
			if( E.IsCaveEnemy )
				enemyNode.SetAttribute("is_cave_enemy", "1");
		}

		return N;
	}

	public static void LoadFromXml(XmlNode rootNode, Transform enemiesRootT)
	{
		Vector3 offset = LevelXmlGenerator.Instance.LevelPositionOffset;
		
		XmlNode node = rootNode.SelectSingleNode("enemy_list");

		ObjectPool.PoolType type = ObjectPool.PoolType.None;

		foreach (XmlNode eN in node)
		{
			// Presence alone sets each flag, so can_fly="0" still counts as true.
			bool canFly = (eN.Attributes["can_fly"] != null? true : false);
			bool isCave = (eN.Attributes["is_cave_enemy"] != null? true : false);

			// Flying land enemies use the plain Enemy pool; the other three combinations each have
			// their own pool.
			if( true == canFly )
			{
				if( isCave )
					type = ObjectPool.PoolType.Enemy_Cave_Fly;
				else
					type = ObjectPool.PoolType.Enemy;
			}
			else
			{
				if( isCave )
					type = ObjectPool.PoolType.Enemy_Cave_Still;
				else
					type = ObjectPool.PoolType.Enemy_Land_Still;
			}

			GameObject newObject = PoolManager.Instance.FindInActiveObjectOfType(type);
			newObject.transform.parent = enemiesRootT.transform;
			// Saved positions are shifted by the current level offset before placement.
			newObject.transform.position = Utils.Vector3FromString(eN.Attributes["pos"].Value) + offset;

			XmlAttribute horzLockN = eN.Attributes["horz_move_lock"];
			// When the attribute is absent the pooled object keeps whatever constraints it already
			// had.
			if( null != horzLockN )
			{
				Rigidbody2D RB = newObject.GetComponent<Rigidbody2D>();

				// Only "1" locks horizontal movement; rotation stays frozen in either branch.
				if( horzLockN.Value == "1" )
					RB.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
				else
					RB.constraints = RigidbodyConstraints2D.FreezeRotation;
			}

			// Not to use default graivty even if Rigidbody -> assume too much manual calculaiton
			XmlAttribute gravN = eN.Attributes["gravity_scale"];
			if( null != gravN )
				newObject.GetComponent<Rigidbody2D>().gravityScale = float.Parse(gravN.Value, CultureInfo.InvariantCulture);

			// Deploy runs after position and physics are set, because CheckForFall records its
			// starting height from the current position.
			newObject.GetComponent<Enemy>().Deploy( canFly );
			EnemyList.Add(newObject.GetComponent<Enemy>());

			// Add object info to the generic cleaner
			GenericObjectCleaner.Instance.AddPoolInfo(new GenericObjectCleaner.ObjectPoolInfo(newObject, type, 10f));
		}

	}

	void OnCollisionEnter2D(Collision2D collider)
	{
		switch( collider.gameObject.tag )
		{
		case "Weight":
		case "Crate":
			// The enemy dies only when its centre is below the falling object's centre, that is,
			// when the object lands on it.
			if( MyTransform.position.y < collider.gameObject.transform.position.y )
			{
				WWisePlayer.Instance.PostSoundEvent(this.gameObject, "Crow_Hurt", false);
				Die();
			}
			break;
		}
	}
	

	void OnTriggerEnter2D(Collider2D collider)
	{
		switch( collider.gameObject.tag )
		{
		case "Shield":

			GameManager.Instance.NotifyEnemyCollisionWithShield();
			WWisePlayer.Instance.PostSoundEvent(this.gameObject, "Crow_Hurt", false);
			Die();
			break;

		case "Player":
			// Only an idle enemy ends the run; a dying or flying-away one harms no one.
			if( MyState == State.Idle )
				GameManager.Instance.NotifyEnemyCollisionWithHero();
			break;
		}
	}

}
