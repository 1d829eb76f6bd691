/*
 * Holds the snapping options: an enable flag, a grid snap size serialized directly as a float, and
 * a rotation snap size picked by index from a fixed table of angles. Both size tables also get
 * label arrays for display, built lazily and cached in static fields that every instance shares.
 */
using UnityEngine;

namespace Zenrovik.EditPloy {
	class SnapSettings : CommonSettings {
		[Tooltip("Enables Grid and Rotation snapping.")]
		public bool enable = false;

		[SerializeField]
		float gridSnapSize_ = 0.5f;
		[SerializeField]
		int gridSnapSizeIndex_ = 2;

		[SerializeField]
		int rotationSnapSizeIndex_ = 2;

		// Serialization method is entirely different from class properties
		public float gridSnapSize {
			get {
				return gridSnapSize_;
			}
		}

		public float rotationSnapSize {
			get {
				// With the default index 2 this yields 30; an index outside 0 to 4 throws.
				return rotationSnapSizes[rotationSnapSizeIndex_];
			}
		}

		public override void PropertyFields() {
		}

		static GUIContent[] gridSnapDisplaySizes {
			get {
				// Each label is the size's ToString text, built on first access and reused
				// afterwards.
				if (gridSnapDisplaySizes_ == null) {
					gridSnapDisplaySizes_ = new GUIContent[gridSnapSizes_.Length];
					for (int i = 0; i < gridSnapSizes_.Length; i++) {
						gridSnapDisplaySizes_[i] = new GUIContent(gridSnapSizes_[i].ToString());
					}
				}
				return gridSnapDisplaySizes_;
			}
		}
		static GUIContent[] rotationSnapDisplaySizes {
			get {
				if (rotationSnapDisplaySizes_ == null) {
					rotationSnapDisplaySizes_ = new GUIContent[rotationSnapSizes.Length];
					for (int i = 0; i < rotationSnapSizes.Length; i++) {
						rotationSnapDisplaySizes_[i] = new GUIContent(rotationSnapSizes[i].ToString());
					}
				}
				return rotationSnapDisplaySizes_;
			}
		}


		static float[] gridSnapSizes_ = new float[] { 0.0315f, 0.0625f, 0.125f, 0.25f, 0.5f, 1f, 2f, 4f, 8f, 16f, 32f, 64f };
		static GUIContent[] gridSnapDisplaySizes_ = null;
		static float[] rotationSnapSizes = new float[] { 10f, 15f, 30f, 45f, 90f };
		static GUIContent[] rotationSnapDisplaySizes_ = null;
	}
}
