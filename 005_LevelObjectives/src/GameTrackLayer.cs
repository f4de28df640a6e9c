using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine;

	[ExecuteInEditMode]
	public class GameTrackLayer : TrackLayer
	{
		protected override ResourceMan.Context FindTrackLayerVisualisation(string name)
		{
			return StaticTrackServiceProvider.Get().gameController.GetActiveThemeData().FindTrackLayerVisualisation(name);
		}//FindTrackLayerVisualisation

		/// <summary>
		/// Samples speeds from MinVelocity toward MaxVelocity in steps of 0.05 of the range. Each
		/// sampled speed must be covered by at least one non-ignored configuration.
		/// </summary>
		public override void RunValidation()
		{
			base.RunValidation();

			// if the range system spots that we have a problem with an ignored chance, we need to pull up up on this

			int i;
			float t;

			float min = StaticTrackServiceProvider.Get().playerController.MinVelocity;
			float max = StaticTrackServiceProvider.Get().playerController.MaxVelocity;
			// t stops below 1, so the last sample is at about 0.95 and MaxVelocity itself is not
			// checked.
			for (t = 0; t < 1.0f; t += 0.05f)
			{
				float speed = Mathf.Lerp(min, max, t);

				bool covered = false;

				for (i = 0; i < configurationCount; i++)
				{
					if (!GetConfiguration(i).ignore && GetConfiguration(i).IsSpeedInRange(speed))
					{
						covered = true;
					}//if
				}//for
				if (!covered)
				{
					throw new ValidationException("Speed range min:" + min + " max:" + max + " T:" + speed + " not covered correctly by", gameObject);
				}//if
			}//for

			// This layer type must have no mirrorable configuration.
			for (i = 0; i < configurationCount; i++)
			{
				if (GetConfiguration(i).mirrorable)
				{
					throw new ValidationException("Layer should not have a mirrored alternative set : " + name, gameObject);
				}//if
			}//for
		}//RunValidation
	}//GameTrackLayer
