using System;
using System.Collections;
using System.IO;

using Belief.Math3D;

using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Tesla client to contact Habitat for intersection queries and the like.
	/// </summary>
	public class TeslaClientSLED : GartaRa.Common.Controls.ViewPanel.TeslaClient
	{
		public TeslaClientSLED(string sBaseDir) : base(sBaseDir)
		{
			
		}
		/// <summary>
		/// Casts the shared base instance, so it is only valid when the client created at startup
		/// was a TeslaClientSLED.
		/// </summary>
		public static TeslaClientSLED SLEDInstance
		{
			get {return (TeslaClientSLED)TeslaClient.Instance;}
		}

		/// <summary>
		/// Gets the actual game object that was rendered on a given tile.
		/// </summary>
		/// <param name="kCam">camera for this window (4 way)</param>
		/// <param name="x">x coordinate of the object on the window</param>
		/// <param name="y">y, as above</param>
		public GameObject PickObject(SLEDCamera kCam, int x, int y)
		{
			// Field order must match what the rendering process reads: camera ID, then window x,
			// then y.
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.PICK_OBJECT);
			kRequest.Writer.Write(GetIDFromObject(kCam));
			kRequest.Writer.Write(x);
			kRequest.Writer.Write(y);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			// Each request is sent and its acknowledgement read before returning, so calls are
			// strictly one at a time.
			RecieveAck(out kResponse);

			int iPackedID = kResponse.Reader.ReadInt32();
			// The reply is a packed object number mapped back to a local object; the cast assumes
			// the picked item is a GameObject.
			GameObject kPicked = (GameObject)GetObjectFromID(iPackedID);
			
			return kPicked;
		}

		/// <summary>
		/// Generates a "shadow" for the entities in the world. That it, it creates a
		/// top-down image showing entity placement within the world.
		/// </summary>
		/// <param name="kWorld">world to draw entities in which must be the world represented
		/// in the habitat program</param>
		/// <param name="sFilename">filename to output (in the usual data directory)</param>
		/// <param name="iSize">size to output in the s,e direction, s,w is always half this size</param>
		/// <param name="objects">objects to display in the shadow map</param>
		public HabitatShadow GenerateShadow(GameWorld kWorld, string sFilename,
			int iSize, int iAlpha, ICollection objects)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.GENERATE_SHADOW);
			kRequest.Writer.Write(GetIDFromObject(kWorld));
			WriteString(kRequest.Writer, sFilename);
			kRequest.Writer.Write(iSize);
			kRequest.Writer.Write(iAlpha);

			// The count goes ahead of the IDs so the reader knows how many object numbers follow;
			// an empty collection sends a count of zero.
			kRequest.Writer.Write(objects.Count);
			foreach(IPropertyHolder ph in objects)
			{
				kRequest.Writer.Write(GetIDFromObject(ph));
			}

			SendRequest(kRequest);
			TeslaResponse kResponse;
			RecieveAck(out kResponse);

			int iPackedID = kResponse.Reader.ReadInt32();
			// The shadow is created locally from the returned number and then queried, so its
			// properties are filled from the remote side before it is handed back.
			HabitatShadow kShadow = (HabitatShadow)CreateObjectFromRemoteType(iPackedID, RemoteTypeRegistry.GetRemoteTypeFromType(typeof(HabitatShadow)));
			QueryRemoteObject(kShadow);
			return kShadow;
		}

		/// <summary>
		/// Writes out the creation info needed for the supplied object. This info is supplied
		/// to habitat so that it can construct the proper objects for readback.
		/// </summary>
		/// <param name="kCreationWrite">the data block to write the creation info into</param>
		/// <param name="localObject">a proper "local" object, that is, an object that can be
		/// accessed from running code on this side of the Tesla communication layer.</param>
		protected override void WriteCreationInfoForObject(BinaryWriter kCreationWrite, IPropertyHolder localObject)
		{
			// Each remote type needs different parent references written ahead of the shared
			// creation info, so the remote side can attach the new object to the right world or
			// parent.
			string sRemoteType = RemoteTypeRegistry.GetRemoteTypeFromType(localObject.GetType());

			if (sRemoteType == "Object")
			{
				// get the world
				GameObject kObj = (GameObject)localObject;
				kCreationWrite.Write(GetIDFromObject(kObj.World));
			}
			else if (sRemoteType == "PrimitiveLine")
			{
				GameLine kLine = (GameLine)localObject;
				// A line writes its world first and then its parent group, in that order.
				kCreationWrite.Write(GetIDFromObject(kLine.Parent.World));
				kCreationWrite.Write(GetIDFromObject(kLine.Parent));
			}
			else if (sRemoteType == "PrimitiveLineGroup")
			{
				GameLineGroup kLine = (GameLineGroup)localObject;
				kCreationWrite.Write(GetIDFromObject(kLine.World));
			}
			else if (sRemoteType == "TerrainRoadLayer")
			{
				Road kLine = (Road)localObject;
				kCreationWrite.Write(GetIDFromObject(kLine.Parent.World));
			}
			else if(sRemoteType == "Bezier2d")
			{
				RoadCurve curve = (RoadCurve)localObject;
				//If we wanted to render these, we would want to pass the GameWorld ID too, for now only send this
				kCreationWrite.Write(GetIDFromObject(curve.Parent));
			}

			// write out any other info
			base.WriteCreationInfoForObject (kCreationWrite, localObject);
		}

		/// <summary>
		/// Sends the full point but only the height comes back; x and z of the point are left as
		/// they were.
		/// </summary>
		public void GetGroundHeight(GameWorld kWorld, 
			ref Vector3D kPoint)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.GET_GROUND_HEIGHT);
			kRequest.Writer.Write(GetIDFromObject(kWorld));
			kPoint.ExportBinary(kRequest.Writer);
			SendRequest(kRequest);
			
			TeslaResponse kResponse;
			RecieveAck(out kResponse);

			kPoint.y = kResponse.Reader.ReadSingle();
		}

		public bool GetGroundPoint(GameWorld kWorld, Vector3D kStart, Vector3D kDir, out Vector3D kIntersection)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.RAY_TERRAIN);
			kRequest.Writer.Write(GetIDFromObject(kWorld));
			kStart.ExportBinary(kRequest.Writer);
			kDir.ExportBinary(kRequest.Writer);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);

			// The success flag is read first, and the intersection point is always read afterwards
			// even on a miss, so the reply stays in step.
			bool bSuccess = kResponse.Reader.ReadBoolean();
			kIntersection = new Vector3D();
			kIntersection.ImportBinary(kResponse.Reader);

			return bSuccess;
		}

		public bool GetHabitatSelection(GameWorld kWorld, Vector3D kStart, Vector3D kDir, out ArrayList kResult)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.RAY_HABITATS);
			kRequest.Writer.Write(GetIDFromObject(kWorld));
			kStart.ExportBinary(kRequest.Writer);
			kDir.ExportBinary(kRequest.Writer);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);

			int iNumResults = kResponse.Reader.ReadInt32();

			// go through the results list and cast them as latent references to the habitat
			// groups
			kResult = new ArrayList();
			for(int i = 0; i < iNumResults; ++i)
			{
				int iGroupID = kResponse.Reader.ReadInt32();
				object kObj = GetObjectFromID(iGroupID);
				// Results that do not map to a local HabitatGroup are skipped, so the list can be
				// shorter than the count that was sent.
				if(kObj != null && kObj is HabitatGroup)
				{
					kResult.Add((HabitatGroup)kObj);
				}
			}

			// Returns false when nothing usable was hit, even if the remote side reported results.
			return (kResult.Count > 0);
		}

		public void SaveTerrain(GameWorld kWorld, string sTerrainFilename, 
								string sTextureDictionary)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.SAVE_TERRAIN);
			kRequest.Writer.Write(GetIDFromObject(kWorld));
			WriteString(kRequest.Writer, sTerrainFilename);
			WriteString(kRequest.Writer, sTextureDictionary);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void ImportMaxFile(GameWorld kWorld, string sFilename)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.IMPORT_MAX);
			kRequest.Writer.Write(GetIDFromObject(kWorld));
			WriteString(kRequest.Writer, sFilename);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void AddTrees(HabitatVegetationLayer kLayer, TerrainVegetationBrush kBrush, float fWorldX, float fWorldZ)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.ADD_TREES);
			kRequest.Writer.Write(GetIDFromObject(kLayer));
			kRequest.Writer.Write(GetIDFromObject(kBrush));
			kRequest.Writer.Write(fWorldX);
			kRequest.Writer.Write(fWorldZ);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void RemoveTrees(HabitatVegetationLayer kLayer, TerrainVegetationBrush kBrush, float fX, float fZ)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.REMOVE_TREES);
			kRequest.Writer.Write(GetIDFromObject(kLayer));
			// True tells the remote side that a brush ID and a world position follow.
			kRequest.Writer.Write(true); // use brush
			kRequest.Writer.Write(GetIDFromObject(kBrush));
			kRequest.Writer.Write(fX);
			kRequest.Writer.Write(fZ);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

        public void RemoveTrees(HabitatVegetationLayer kLayer, Vector2D kPos, Vector2D kSize)
        {
            TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.REMOVE_TREES);
            kRequest.Writer.Write(GetIDFromObject(kLayer));
            // False selects the rectangle form, so a position and size follow instead of a brush.
            kRequest.Writer.Write(false);
            kPos.ExportBinary(kRequest.Writer);
            kSize.ExportBinary(kRequest.Writer);
            SendRequest(kRequest);

            TeslaResponse kResponse;
            RecieveAck(out kResponse);
        }


		/// <summary>
		/// Import and export share one command; only the trailing flag differs, with true here.
		/// </summary>
		public void BinaryMaskImport(Terrain kTerrain, string sFilename, int iMaskID)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.EXPORT_MASK);
			kRequest.Writer.Write(GetIDFromObject(kTerrain));
			kRequest.Writer.Write(iMaskID);
			WriteString(kRequest.Writer, sFilename);
			kRequest.Writer.Write(true);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void BinaryMaskExport(Terrain kTerrain, string sFilename, int iMaskID)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.EXPORT_MASK);
			kRequest.Writer.Write(GetIDFromObject(kTerrain));
			kRequest.Writer.Write(iMaskID);
			WriteString(kRequest.Writer, sFilename);
			// False selects export over the same command that import uses.
			kRequest.Writer.Write(false);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void BinaryMaskClear(Terrain kTerrain, int iMaskID)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.BINARY_CLEAR);
			kRequest.Writer.Write(GetIDFromObject(kTerrain));
			kRequest.Writer.Write(iMaskID);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void BinaryMaskPaint(Terrain kTerrain, int iMaskID, HabitatBrush kBrush, 
			float fWorldX, float fWorldZ)
		{
			TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.BINARY_PAINT);
			kRequest.Writer.Write(GetIDFromObject(kTerrain));
			kRequest.Writer.Write(iMaskID);
			kRequest.Writer.Write(GetIDFromObject(kBrush));
			kRequest.Writer.Write(fWorldX);
			kRequest.Writer.Write(fWorldZ);
			SendRequest(kRequest);

			TeslaResponse kResponse;
			RecieveAck(out kResponse);
		}

		public void ApplyHeightBrush(Terrain kTerrain, TerrainHeightBrush kHeightBrush, 
			float fWorldX, float fWorldZ)
		{
			TeslaRequest request = new TeslaRequest(TeslaRequest.CommandId.APPLY_HEIGHT_BRUSH);
			request.Writer.Write(GetIDFromObject(kTerrain));
			request.Writer.Write(GetIDFromObject(kHeightBrush));
			request.Writer.Write(fWorldX);
			request.Writer.Write(fWorldZ);
			SendRequest(request);

			TeslaResponse response;
			RecieveAck(out response);
		}
	}
}
