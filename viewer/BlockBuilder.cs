/*
 * Searches, on a ThreadHelper worker, for the destination whose shape list contains a given shape
 * id, then calls the callback when finished. The first matching destination sets Destination and
 * IsLogoFound. That match also sets IsImportantCategory when any of its categories is in the
 * important list, and HasNoTopic when it has no topics. The properties hold only their false
 * defaults until the search has run.
 */
using System;
using System.Collections.Generic;

public class BlockBuilder : ThreadHelper
{
	public bool IsImportantCategory { get; private set; }
	public bool HasNoTopic { get; private set; }
	public bool IsLogoFound { get; private set; }
	public VDMapUtils.Map.DestinationLightJson Destination { get; private set; }

	private int _shapeId;
	private int[] _importantCategoriesId;
	private Action _callback;
	private Dictionary<int, VDMapUtils.Map.DestinationLightJson> _destinations;
	
	/// <summary>
	/// The dictionary reference is stored rather than copied, so the worker thread reads the
	/// caller's live dictionary.
	/// </summary>
	public BlockBuilder(ref Dictionary<int, VDMapUtils.Map.DestinationLightJson> destinations, int shapeId, int[] importantCategoriesId, Action callback)
	{
		_shapeId = shapeId;
		_importantCategoriesId = importantCategoriesId;
		_destinations = destinations;
		_callback = callback;

		IsImportantCategory = false;
		HasNoTopic = false;
		IsLogoFound = false;
	}

	protected override void ThreadFunction()
	{
		LoadLogo();
	}

	protected override void OnFinished()
	{
		_callback();
	}

	private void LoadLogo()
	{
		IsLogoFound = false;
		foreach (VDMapUtils.Map.DestinationLightJson dest in _destinations.Values)
		{
			foreach (VDMapUtils.Map.ShapeId shape in dest.ShapeIndexes.ActualShapeList)
			{
				if (shape.Id == _shapeId)
				{
					Destination = dest;
					IsLogoFound = true;

					if (Destination.Categories != null)
					{
						foreach (int categoryId in Destination.Categories)
						{
							// Compares each category with every important id and stops at the
							// first match.
							foreach (int impCate in _importantCategoriesId)
							{
								if (categoryId == impCate)
								{
									IsImportantCategory = true;
									break;
								}
							}
							if (IsImportantCategory)
								break;
						}
					}

					// A missing topics array and an empty one both count as having no topic.
					if (Destination.Topics == null || Destination.Topics.Length == 0)
						HasNoTopic = true;

					// Only the first destination that owns the shape is used, and the outer check
					// ends the search.
					break;
				}
			}
			if (IsLogoFound)
				break;
		}
	}
}
