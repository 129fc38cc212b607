/*
 * Moves a chain of train segments along a spline path between map nodes. SetDestination asks
 * NodeSplinePath for a route from the node nearest the leader. It records target and start in
 * GameStateManager, turns the train around if it faces away from the route, and copies the route's
 * nodes into NodeList. Update reports each node the leader reaches to
 * OverworldLogic.TrainPassedNode and drops it, and the train counts as travelling while any
 * remain. Awake places the leader at the saved or default start node, and Start sends it to the
 * matching target.
 */
using System.Collections.Generic;
using BELMEZA.Minigame;
using UnityEngine;
using PinchZoomTrackingTypes = PinchZoomTracking.TrackingType;

public class OverworldTrain : MonoBehaviour
{   
	[SerializeField]
	NodeSplinePath trainPath;
	[SerializeField]
	List<TrainSegment> segments;
	
	TrainSegment leader;

	Spline trainSpline;

	[SerializeField]
	float trainSpeed = 1.0f;
	[SerializeField]
	float segmentSeparation = 1.0f;

	[SerializeField]
	Node defaultTarget;
	[SerializeField]
	Node defaultFrom;

	/// <summary>
	/// Nodes still ahead on the current route; an empty list means the train has arrived.
	/// </summary>
	public List<NodeSplinePath.NodePathData> NodeList;

	bool stopped;

	public TrainSegment Leader 
	{
		get
		{
			return leader;
		}
	}

	public bool Travelling
	{
		get { return NodeList.Count > 0; }
	}

	public Node Target
	{
		get;
		private set;
	}

	public bool Stopped
	{
		get { return stopped; }
	}

	public class SavedTrainData
	{
		/// <summary>
		/// Both ids start at -1, meaning unset, and IsValid needs both to be set.
		/// </summary>
		private int targetNodeId = -1;
		private int fromNodeId = -1;
		
		public SavedTrainData() 
		{}
		
		public Node TargetNode
		{
			get {
				return OverworldLogic.Instance.NodeMap.GetNodeFromID(targetNodeId);
			}
		}

		public Node FromNode
		{
			get {
				return OverworldLogic.Instance.NodeMap.GetNodeFromID(fromNodeId);
			}
		}

		public void Save(Node _target, Node _from)
		{
			targetNodeId = OverworldLogic.Instance.NodeMap.GetNodeID(_target);
			fromNodeId = OverworldLogic.Instance.NodeMap.GetNodeID(_from);

			// Stores this object in GameStateManager, so a later train's ResetFromSave can read
			// the ids back.
			GameStateManager.Instance.SavedTrainData = this;
		}

		public void ResetFromSave()
		{
			if(GameStateManager.Instance.SavedTrainData != null)
			{
				targetNodeId = OverworldLogic.Instance.NodeMap.GetNodeID(GameStateManager.Instance.SavedTrainData.TargetNode);
				fromNodeId = OverworldLogic.Instance.NodeMap.GetNodeID(GameStateManager.Instance.SavedTrainData.FromNode);
			}
		}
		
		public bool IsValid()
		{
			return targetNodeId != -1 && fromNodeId != -1;
		}
	}
	SavedTrainData savedTrainData;

	void Awake()
	{
		NodeList = new List<NodeSplinePath.NodePathData>();
		leader = segments[0];
		trainSpline = trainPath.GetComponent<Spline>();
		
		//Assign followers
		for(int i = segments.Count - 1; i >= 0; i--)
		{
			if(segments.IsValidIndex(i - 1))
				segments[i].SetFollowSegment(segments[i - 1], segmentSeparation);
		}

		savedTrainData = new SavedTrainData();
		savedTrainData.ResetFromSave();

		if(savedTrainData.IsValid())
		{
			leader.transform.position = savedTrainData.FromNode.transform.position;
		}
		else
		{
			leader.transform.position = defaultFrom.transform.position;
		}
	}

	void Start()
	{
		if(savedTrainData.IsValid())
		{
			OverworldLogic.SetTrainDestination(savedTrainData.TargetNode);
			// These calls overwrite the leader distance that SetDestination has just computed.
			leader.SetDistance(1.0f);
		}
		else if(defaultTarget)
		{
			OverworldLogic.SetTrainDestination(defaultTarget);
			leader.SetDistance(0.2f);
		}
	}

	void OnDisable()
	{
		CleanupAudio();
	}

	void OnDestroy()
	{
		CleanupAudio();
	}

	void CleanupAudio()
	{
		// Called from both OnDisable and OnDestroy; it stops the three train sounds only when an
		// AudioController instance exists.
		if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
		{
			AudioController.Stop("Map_Train_Loop");
			AudioController.Stop("Map_Train_Leaving");
			AudioController.Stop("Map_Train_Arriving");
		}
	}

	public bool SetDestination(Node _dest)
	{
		// The train refuses while travelling. Choosing the current target again reports arrival
		// immediately, without moving, which re-enables stations and shows the popup.
		if(Travelling) return false;
		if(Target == _dest)
		{
			OverworldLogic.TrainPassedNode(_dest);
			return true;
		}

		Node closestNode = OverworldLogic.Instance.NodeMap.GetClosestNode(leader.transform.position);

		trainPath.SetDestination(closestNode, _dest);
		savedTrainData.Save(_dest, closestNode);

		this.Target = trainPath.TargetNode;

		Vector3 firstNodeToSecondVec;
		// Direction of the route's first leg. A one-node route uses the leader's own forward, so
		// the dot product is positive and no flip happens.
		if(trainPath.NodeList.IsValidIndex(1))
		{
			firstNodeToSecondVec = trainPath.NodeList[1].Node.transform.position - trainPath.NodeList[0].Node.transform.position;
		}
		else
		{
			firstNodeToSecondVec = leader.transform.forward;
		}

		if(Vector3.Dot(firstNodeToSecondVec, leader.transform.forward) < 0)
		{
			FlipLeader();
		}

		// The buffer as a fraction of the spline length, with the closest-point search starting
		// just past it. For example, a buffer of 2 on a spline of 100 gives 0.02, so the search
		// runs from 0.03 to 1.0.
		float bufferPercent = trainPath.BufferLength / trainSpline.Length;
		float leadPercent = trainSpline.GetClosestPointParam(leader.transform.position, 10, bufferPercent + 0.01f, 1.0f, 0.01f);

		leader.SetDistance(leadPercent);

		// A copy, so removing passed nodes leaves trainPath's own list intact.
		NodeList = new List<NodeSplinePath.NodePathData> (trainPath.NodeList);
		UpdateSegments();

		return true;
	}

	public void FlipLeader()
	{
		// Reversing makes the old tail the leader. The chain is rebuilt with the new leader
		// following nothing, and each segment's art turns 180 degrees about the train's up axis.
		segments.Reverse();

		leader = segments[0];

		for(int i = segments.Count - 1; i >= 0; --i)
		{
			if(segments.IsValidIndex(i - 1))
				segments[i].SetFollowSegment(segments[i - 1], segmentSeparation);
			else segments[i].SetFollowSegment(null, 0.0f);

			segments[i].TrainArt.transform.Rotate(base.transform.up, 180.0f);
		}
	}

	void UpdateSegments()
	{
		foreach(TrainSegment ts in segments)
		{
			ts.UpdateDistance(trainSpeed);
		}
	}

	void Update()
	{
		if(Stopped) return;

		if(Travelling) 
		{
			if(!AudioController.IsPlaying("Map_Train_Loop"))
			{
				AudioController.Play("Map_Train_Loop");
				AudioController.Play("Map_Train_Leaving");
			}
			// A node counts as passed once currentDist reaches its distance divided by the path
			// length, less 0.002. A node at 50 on a path of 100 passes at 0.498. The loop drops
			// several nodes in one frame if needed.
			while(NodeList.IsValidIndex(0) && leader.currentDist >= (NodeList[0].NodeDistance / trainPath.Length - 0.002f))
			{
				OverworldLogic.TrainPassedNode(NodeList[0].Node);
				NodeList.RemoveAt(0);
			}

			// Arrival sound plays on the frame the last node is removed.
			if(!Travelling)
			{
				AudioController.Play("Map_Train_Arriving");
				AudioController.Stop("Map_Train_Leaving");
				if(AudioController.IsPlaying("Map_Train_Loop"))
				{
					AudioController.Stop("Map_Train_Loop");
				}
			}

			UpdateSegments();
		}
	}

	public void Resume()
	{
		stopped = false;
	}
	
	public void Stop()
	{
		// Resume only clears the flag; Update restarts the loop and leaving sounds if the train is
		// still travelling.
		stopped = true;
		AudioController.Stop("Map_Train_Arriving");
		AudioController.Stop("Map_Train_Loop");
	}
}
