/*
 * Connects a HorizontalScrollSnap on the same GameObject to the nearest data context through two
 * optional bindings. sourcePath tracks the page reached after a snap ends, and changeSourcePath
 * drives which page the snap shows. Start wires up the scroll snap events and the bindings, and
 * OnDestroy undoes both.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using Dravetix.DataBinding;

public class HorizontalScrollSnapBinder : MonoBehaviour {

	public string sourcePath;
	public string changeSourcePath;

	HorizontalScrollSnap scrollSnap;

	Binding binding;
	Binding changeBinding;

	/// <summary>
	/// Writes are discarded, so this property only reports the scroll snap's current page.
	/// </summary>
	public int CurrentPage{
		get{ return scrollSnap.CurrentPage; }
		set{ }
	}
	public int ChangePage{
		get{ return scrollSnap.CurrentPage; }
		set{ 
			// StartingScreen is set together with GoToScreen so the two page values stay in step.
			scrollSnap.StartingScreen = value;
			scrollSnap.GoToScreen (value);
		}
	}

	IDataContext dataContext;

	void Start () {
		scrollSnap = GetComponent<HorizontalScrollSnap>();
		scrollSnap.OnSelectionChangeEndEvent.AddListener (OnSelectionPageChangeEnd);
		scrollSnap.OnSelectionPageChangedEvent.AddListener (OnSelectionPageChanged);

		if (!string.IsNullOrEmpty (sourcePath)) {
			binding = new Binding (sourcePath, this, "CurrentPage");
		}
		if (!string.IsNullOrEmpty (changeSourcePath)) {
			changeBinding = new Binding (changeSourcePath, this, "ChangePage");
		}

		dataContext = BindingUtility.FindDataContext (transform);
		if (dataContext == null) {
			Debug.LogError ("Failed to find DataContext", gameObject);
			return;
		}
		dataContext.AddBinding (binding);
		dataContext.AddBinding (changeBinding);
	}

	void OnDestroy ()
	{
		if (scrollSnap != null) {
			scrollSnap.OnSelectionChangeEndEvent.RemoveListener (OnSelectionPageChangeEnd);
			scrollSnap.OnSelectionPageChangedEvent.RemoveListener (OnSelectionPageChanged);
		}
		if (dataContext != null) {
			dataContext.RemoveBinding (binding);
			dataContext.RemoveBinding (changeBinding);
		}
	}

	void OnSelectionPageChangeEnd (int current)
	{
		// Without a sourcePath there is no binding to push when a snap finishes.
		if (binding == null) {
			return;
		}
		// Called from OnSelectionChangeEndEvent, so the source is updated with the page where the
		// snap settled.
		binding.UpdateSource ();
	}

	void OnSelectionPageChanged (int current)
	{
	}
}
