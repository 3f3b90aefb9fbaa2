using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using VDMapUtils;
using VDMapUtils.Map;
using static VDConstants.Constants;

namespace VDUtils
{
    /// <summary>
    /// This class is a singleton computer assistance
    /// that describes the map path given by path-finding algorithm in the map viewer.
    /// Includes tests for happy flows, but not really resilient with several negative flows. Be careful.
    /// </summary>
    public static class VDPathDescriptor
    {
        /// <summary>
        /// A struct for the pair of strings for describing an isolated path, from {origin} to the selected destination
        /// </summary>
        public struct DescriptionText
        {
            public string NormalText;
            public string SmsText;
            public string NormalTextDisabled;
            public string SmsTextDisabled;
        }

        /// <summary>
        /// Auxiliar structure that holds the pre-described paths for the alternative itinerary
        /// </summary>
        public struct DestinationPathData
        {
            public string DestinationName;
            public Dictionary<int, Dictionary<LanguageIndex, DescriptionText>> DescribedPaths;
        }

        private static Dictionary<int /*Id of kiosk for handicaped feature toggling on alt itinerary gui*/,
                                  Dictionary<int /*Id of destination*/ , DestinationPathData>> _allPathsTextsByKiosk = null;

        /// <summary>
        /// Properties with all the information about the languages available in the map
        /// </summary>
        public static List<LanguageIndex> Languages { get; set; }
        public static Dictionary<LanguageIndex, int> LanguagesById { get; set; }
        public static LanguageIndex LanguageId { get; set; }
        
        // Each string table is a dictionary containing a string key that is refered as a code on the source for the respective sentence string.
        private static Dictionary<LanguageIndex, Dictionary<string, string>> _stringTablesNormalFindPath = null;    // stores the regular sentences
        private static Dictionary<LanguageIndex, Dictionary<string, string>> _stringTablesCondensedFindPath = null; // stores the smaller sentences
        
        // the map data used at the moment, it is a reference copy given for faster processing (avoids copy lots and lots of data)
        private static MapDataJsonLight _mapData;

        /// <summary>
        /// This is the core of this class - describe the path from A to B in a buch of sentences,
        /// one for each language that is listed in this.Languages array
        /// </summary>
        /// <param name="finishNode">The destination node for reference. Used for matching with string tables with pre-generated sentences for API speed up</param>
        /// <param name="pathList">The node list that includes the path</param>
        /// <param name="destinationId">The destination id. Used for matching with string tables with pre-generated sentences for API speed up</param>
        /// <param name="handicappedMode">Indicate if its necessary to include sentences for the user informing with the path includes any particularity related to users with any handicap</param>
        /// <param name="instructions">The output list of instructions, one for each language</param>
        /// <param name="instructionsSMS">The same output list but with SMS sentences</param>
        /// <param name="totalDistance">The computed distance for the path</param>
        /// <param name="distances">A list of distances. Each element has a distance from the start to the starting point of the instruction that takes place at the element next.</param>
        /// <param name="listOfFloorsUsedInPath">The floor numbers of the floors that should be used on the map and as distances computation for drawing the itinerary</param>
        /// <param name="listOfInvisibleFloorsUsedInPath">The floor numbers of floors that should be used to compute the distance but not be displayed</param>
        /// <param name="importantNodePoints">A list of the important key-points in the path. Useful for UnityEngine.LineRenderer</param>
        /// <param name="showDestinationName">Important flag that indicates if the last sentance will include the print of the destination name or if a generic message do not containing the destination name will be printed instead</param>
        /// <param name="isJumpFloorException">Used only for kiosk in-app, because the metal structures disturbs the GPS devices and causes the paths to 'bublinate' over the air.</param>
        /// <param name="onlyTalkAboutFloorsInPathDescription"></param>
        public static void DescribePath(Node finishNode, List<Node> pathList, int destinationId, bool handicappedMode,
                                         out List<List<string>> instructions, out List<List<string>> instructionsSMS, out float totalDistance,
                                         out List<float> distances, out List<int> listOfFloorsUsedInPath, out List<int> listOfInvisibleFloorsUsedInPath,
                                         out List<Node> importantNodePoints, bool showDestinationName, bool isJumpFloorException, bool onlyTalkAboutFloorsInPathDescription)
        {
            int pathListLength = pathList.Count;                // path length in nodes
            const int nodeAngleDeltaThreshold = 15;             // fine angular relative node differences are ignored.
            int previousYawAngle = 0;                           // the yaw angle, the angle in the XZ plane

            var levelStart = 0;
            var levelEnd = 0;
            var isChangeFloor = false;
            // A path counts as a floor-change route only when it has at least two nodes and both
            // its first and last node names start with "_level_"; a one-node path never does.
            if (pathListLength > 1 && pathList[0].Name.StartsWith("_level_") &&
                pathList[pathList.Count - 1].Name.StartsWith("_level_"))
            {
                isChangeFloor = true;
            }

            try
            {
                if (isChangeFloor)
                {
                    // The level numbers are the node name minus the "_level_" prefix, so
                    // "_level_3" gives 3. A suffix that is not an integer throws, the catch
                    // swallows it, and the level that failed is left at 0.
                    levelStart = Convert.ToInt32(pathList[0].Name.Replace("_level_", string.Empty));
                    levelEnd = Convert.ToInt32(pathList[pathList.Count - 1].Name.Replace("_level_", string.Empty));
                }
            }
            catch { }


            totalDistance = 0;

            distances                   = new List<float>();
            importantNodePoints         = new List<Node>();
            listOfFloorsUsedInPath      = new List<int>();
            listOfInvisibleFloorsUsedInPath = new List<int>();

            bool aFloorToSkipWasFound = false;
            bool aFloorToSkipWasReported = false;

            instructions    = new List<List<string>>();
            instructionsSMS = new List<List<string>>();

            // Languages are walked in the key order of the normal string table. The outer index
            // languageId is a position in that order and must not be used as a LanguageIndex
            // value.
            var languages = _stringTablesNormalFindPath.Keys.ToList();

            List<string> instructionsForCurrentLanguage = null;
            List<string> instructionsForSmsInCurrentLanguage = null;

            // Each language gets its own instruction and SMS list, at the same position in both
            // outputs. After the loop the current language's lists are inserted again at position
            // 0, so index 0 is a repeat and language k ends up at k + 1.
            for (int languageId = 0; languageId < _stringTablesNormalFindPath.Count; languageId++)
            {
                var languageIndex = languages[languageId];
                instructions.Add(new List<string>());
                instructionsSMS.Add(new List<string>());
                bool usePreComputedPaths = false;

                if (_allPathsTextsByKiosk != null)
                {
                    // The try cannot throw. Pre-described paths are therefore used whenever a
                    // kiosk store exists, even when it is empty.
                    try {
                        usePreComputedPaths = true;
                    } catch (Exception) {
                        usePreComputedPaths = false;
                    }
                }

                for (var i = 0; i < pathListLength; i++)
                {
                    var currentNode = pathList[i];      // get current node in order
                    Node previousNode = null;

                    // The last node has no successor, so nextNode stays null for it. Later steps
                    // that read nextNode must not run for the last node.
                    var isCurrentNodeTheLast = i >= (pathListLength - 1);

                    var nextNode = (isCurrentNodeTheLast) ? null : pathList[i + 1];

                    var nodeIsDirectionalChange = false;

                    if (i > 0)
                    {
                        previousNode = pathList[i - 1];     // predecessor node, used for computing out the relative position for next.node-next node.
                    }


                    bool isLevelChange = false;
                    if (nextNode != null && i < pathListLength - 1)
                    {
                        // A leg counts as a level change when the next node is on another floor or
                        // is a "_changeLevel" marker. Such a node is kept out of the turn logic
                        // further down.
                        if (currentNode.Floor != nextNode.Floor || nextNode.Name == "_changeLevel")
                        {
                            isLevelChange = true;
                        }
                    }

                    // With the jump exception, a node that leads into a level change goes to the
                    // invisible floor list. Its floor is still counted for distance but is not
                    // drawn, unless it is already a visible floor.
                    if (!isJumpFloorException || isJumpFloorException && !isLevelChange)
                    {
                        AddToFloorsList(currentNode.Floor, ref listOfFloorsUsedInPath); // just add floor, if necessary
                    }
                    else
                    {
                        AddToInvisibleFloorsList(currentNode.Floor, ref listOfFloorsUsedInPath, ref listOfInvisibleFloorsUsedInPath); // just add floor, if necessary, but to invisible list
                    }

                    int yawAngle = 0;
                    float distance = 0;
                    bool doNotAddInstructionTitle = false;

                    // doNotAddInstructionTitle is true only while this language has no sentence
                    // yet. AngleToBody then uses the "go..." first-instruction wording instead of
                    // the relative wording.
                    if (instructions[languageId].Count == 0)
                    {
                        doNotAddInstructionTitle = true;
                    }


                    if (i == 0)
                    {
                        // At the start node both vectors are the same first leg, so deltaAngle is
                        // always 0. The first sentence is therefore always the forward sentence. A
                        // one-node path fails here because nextNode is null.
                        distance = nextNode.DistanceToStart - currentNode.DistanceToStart;
                        var vector1 = new Vector2(nextNode.Position.x - currentNode.Position.x, nextNode.Position.z - currentNode.Position.z);
                        vector1.Normalize();

                        var vectorDestino = pathList[1].Position - pathList[0].Position;
                        var vector2 = new Vector2(vectorDestino.x, vectorDestino.z);
                        vector2.Normalize();

                        var deltaAngle = Mathf.Atan2(vector1.y, vector1.x) - Mathf.Atan2(vector2.y, vector2.x);

                        yawAngle = Convert.ToInt32(deltaAngle * Mathf.Rad2Deg);
                    }
                    else if (nextNode != null)
                    {
                        // The turn angle is the heading of the next leg minus the heading of the
                        // incoming leg, in the XZ plane. For example, moving along +x and then
                        // along +z gives Atan2(1,0) - Atan2(0,1) = 90°. The value is not wrapped,
                        // so it can fall anywhere from -360 to 360.
                        var vector1 = new Vector2(currentNode.Position.x - previousNode.Position.x, currentNode.Position.z - previousNode.Position.z);
                        var vector2 = new Vector2(nextNode.Position.x - currentNode.Position.x, nextNode.Position.z - currentNode.Position.z);

                        var deltaAngle = Mathf.Atan2(vector2.y, vector2.x) - Mathf.Atan2(vector1.y, vector1.x);

                        yawAngle = Convert.ToInt32(deltaAngle * Mathf.Rad2Deg);
                        distance = nextNode.DistanceToStart - currentNode.DistanceToStart;

                        // sameAngle compares this turn with the previous node's turn. It is not a
                        // comparison with the current heading. With a threshold of 15, turns of
                        // 30° and 40° count as the same, so 40° marks the node.
                        var sameAngle = (Mathf.Abs(yawAngle - previousYawAngle) < nodeAngleDeltaThreshold);
                        // A node with more than two edges sits at a junction. A straight pass
                        // through a junction is not marked by the straight-angle test.
                        var isSingleReferenceNode = currentNode.EdgeNodes.Count > 2;

                        if (sameAngle || (!isSingleReferenceNode && AngleIsConsideredStraight(yawAngle)))
                        {
                            nodeIsDirectionalChange = true;//this is the condition to matter a sentence node
                        }
                    }

                    previousYawAngle = yawAngle;
                    // The leg distance is the difference of the nodes' DistanceToStart values.
                    // Summed over the path, once for the first language, it gives the total, and
                    // the last node adds 0.
                    if (languageId == 0) totalDistance += distance;

                    // Sentences are built only when neither the pre-described texts nor the
                    // floor-only summary replace them. Distances and key points are still computed
                    // in those two modes.
                    bool makeInstructions = !(usePreComputedPaths || onlyTalkAboutFloorsInPathDescription);

                    if (previousNode != null)
                    {
                        // Once isChangeFloor is set, every node after the first enters this block.
                        // That includes nodes on the same floor as the node before.
                        if (currentNode.Floor != previousNode.Floor || isChangeFloor)
                        {
                            int languageIndexInt = -1;
                            int tablePosition = 0;

                            // This gives the position of the current language among the string
                            // tables. That position is then used as the floor translation index,
                            // so both orders must match.
                            foreach (KeyValuePair<LanguageIndex, Dictionary<string, string>> item in _stringTablesNormalFindPath)
                            {
                                if (item.Key == languageIndex)
                                {
                                    languageIndexInt = tablePosition;
                                    break;
                                }
                                tablePosition++;
                            }

                            var floorName = string.Empty;
                            if (languageIndexInt != -1)
                            {
                                floorName = _mapData.Building.Floors[currentNode.Floor].TextResource.Translations[languageIndexInt].Text;
                            }
                            // If a floor has no translation text for this language, its resource
                            // Name is used instead.
                            if (string.IsNullOrEmpty(floorName))
                            {
                                floorName = _mapData.Building.Floors[currentNode.Floor].TextResource.Name;
                            }

                            if (!isLevelChange)
                            {
                                if (makeInstructions)
                                {
                                    var isDestinationFloorLevel = currentNode.Name == "_changeLevel";

                                    // The direction comes from the drop or rise in node height. At
                                    // a "_changeLevel" node of a level route with equal heights, a
                                    // higher start level gives "goDownTo" and a lower one "goUpTo".
                                    // Equal heights with no level route add no sentence.
                                    if (currentNode.Position.y < previousNode.Position.y || (isDestinationFloorLevel && isChangeFloor && levelStart > levelEnd))
                                    {
                                        instructions[languageId].Add(string.Format(_stringTablesNormalFindPath[languageIndex]["goDownTo"], floorName) + " ");
                                        instructionsSMS[languageId].Add(string.Format(_stringTablesCondensedFindPath[languageIndex]["goDownTo"], floorName) + " ");
                                    }
                                    else if (currentNode.Position.y > previousNode.Position.y || (isDestinationFloorLevel && isChangeFloor && levelStart < levelEnd))
                                    {
                                        instructions[languageId].Add(string.Format(_stringTablesNormalFindPath[languageIndex]["goUpTo"], floorName) + " ");
                                        instructionsSMS[languageId].Add(string.Format(_stringTablesCondensedFindPath[languageIndex]["goUpTo"], floorName) + " ");
                                    }
                                }

                                aFloorToSkipWasReported = true;
                                nodeIsDirectionalChange = true;

                                if (!importantNodePoints.Contains(pathList[i]))
                                    importantNodePoints.Add(pathList[i]);
                            }
                        }
                    }

                    if (i == pathListLength - 1)
                    {
                        VDMapUtils.Map.DestinationLightJson destination = _mapData.Building.Destinations[destinationId];

                        // The destination text is looked up by LanguagesById, the position in the
                        // JSON. This is unlike the floor lookup above, which uses the position in
                        // the string table. An empty translation falls back to the resource Name.
                        string destinationName = destination.TextResource.Translations[LanguagesById[languageIndex]].Text;

                        if (destinationName == string.Empty) destinationName = destination.TextResource.Name;

                        var poiIsAroundNodeOnly = false;
                        // Destinations in the "around" or "transport" category get the "arrived
                        // nearest to" wording. The map may have neither category, and then both
                        // checks stay false.
                        var categoryAround = FindCategoryByName("around");
                        if (categoryAround != null)
                        {
                            foreach (var categoriesId in destination.Categories)
                            {
                                if (categoriesId == categoryAround.Id)
                                {
                                    poiIsAroundNodeOnly = true;
                                    break;
                                }
                            }
                        }

                        var poiIsOfTransport = false;
                        var categoryTransport = FindCategoryByName("transport");
                        if (categoryTransport != null)
                        {
                            foreach (var categoriesId in destination.Categories)
                            {
                                if (categoriesId == categoryTransport.Id)
                                {
                                    poiIsOfTransport = true;
                                    break;
                                }
                            }
                        }

                        if (makeInstructions)
                        {
                            if (!poiIsAroundNodeOnly && !poiIsOfTransport)
                            {
                                instructions[languageId].Add(_stringTablesNormalFindPath[languageIndex]["youHaveArrived"]);
                                instructionsSMS[languageId].Add(_stringTablesCondensedFindPath[languageIndex]["youHaveArrived"]);

                                if (showDestinationName)
                                {
                                    instructions[languageId][instructions[languageId].Count - 1] += string.Format(_stringTablesNormalFindPath[languageIndex]["at"], destinationName);
                                    // The SMS list is indexed with the count of the normal list.
                                    // The code relies on both lists having the same length at this
                                    // point.
                                    instructionsSMS[languageId][instructions[languageId].Count - 1] += string.Format(_stringTablesCondensedFindPath[languageIndex]["at"], destinationName);
                                }
                                else
                                {
                                    instructions[languageId][instructions[languageId].Count - 1] += string.Format(_stringTablesNormalFindPath[languageIndex]["at"], _stringTablesNormalFindPath[languageIndex]["atYourDestination"]);
                                    instructionsSMS[languageId][instructions[languageId].Count - 1] += string.Format(_stringTablesCondensedFindPath[languageIndex]["at"], _stringTablesCondensedFindPath[languageIndex]["atYourDestination"]);
                                }
                            }
                            else
                            {
                                instructions[languageId].Add(_stringTablesNormalFindPath[languageIndex]["youHaveArrivedNearestTo"]);
                                instructionsSMS[languageId].Add(_stringTablesCondensedFindPath[languageIndex]["youHaveArrivedNearestTo"]);

                                if (showDestinationName)
                                {
                                    instructions[languageId][instructions[languageId].Count - 1] += destinationName;
                                    instructionsSMS[languageId][instructions[languageId].Count - 1] += destinationName;
                                }
                                else
                                {
                                    instructions[languageId][instructions[languageId].Count - 1] += _stringTablesNormalFindPath[languageIndex]["atYourDestination"];
                                    instructionsSMS[languageId][instructions[languageId].Count - 1] += _stringTablesCondensedFindPath[languageIndex]["atYourDestination"];
                                }
                            }
                        }

                        nodeIsDirectionalChange = true;

                        if (!importantNodePoints.Contains(pathList[i]))
                            importantNodePoints.Add(pathList[i]);
                    }


                    if (nodeIsDirectionalChange)
                    {
                        aFloorToSkipWasReported = false;
                        // After a marked node, a straight leg starts a run. Later straight nodes
                        // in that run are merged and get no sentence of their own.
                        aFloorToSkipWasFound = AngleIsConsideredStraight(yawAngle);
                    }

                    if (i == 0)
                    {
                        if (makeInstructions)
                        {
                            if (doNotAddInstructionTitle == true)
                            {
                                var angleToBody = AngleToBody(yawAngle, doNotAddInstructionTitle, false, languageIndex);

                                instructions[languageId].Add(angleToBody + " ");

                                var angleToBodySMS = AngleToBody(yawAngle, doNotAddInstructionTitle, true, languageIndex);

                                instructionsSMS[languageId].Add(angleToBodySMS + " ");
                            }
                            else
                            {
                                var angleToBody = AngleToBody(yawAngle, doNotAddInstructionTitle, false, languageIndex);

                                instructions[languageId].Add(string.Format(_stringTablesNormalFindPath[languageIndex]["andWalk"], angleToBody) + " ");

                                var angleToBodySMS = AngleToBody(yawAngle, doNotAddInstructionTitle, true, languageIndex);

                                instructionsSMS[languageId].Add(string.Format(_stringTablesCondensedFindPath[languageIndex]["andWalk"], angleToBodySMS) + " ");
                            }
                        }


                        if (!importantNodePoints.Contains(pathList[i]))
                            importantNodePoints.Add(pathList[i]);

                        previousYawAngle = yawAngle;
                        aFloorToSkipWasFound = false;
                        aFloorToSkipWasReported = false;
                    }
                    else if (!isLevelChange)
                    {


                        // This is the first real turn after a straight run. It adds a sentence and
                        // a key point, and clears the skip flag so the turn's leg starts a new
                        // distance.
                        if (aFloorToSkipWasFound && !AngleIsConsideredStraight(yawAngle) && aFloorToSkipWasReported == false)
                        {
                            if (makeInstructions)
                            {
                                instructions[languageId].Add(AngleToBody(yawAngle, doNotAddInstructionTitle, false, languageIndex) + " ");
                                instructionsSMS[languageId].Add(AngleToBody(yawAngle, doNotAddInstructionTitle, true, languageIndex) + " ");
                            }

                            if (!importantNodePoints.Contains(pathList[i]))
                                importantNodePoints.Add(pathList[i]);

                            aFloorToSkipWasFound = false;
                        }
                        else
                        {
                            // A sentence is added here for any turn, and also for a straight leg
                            // that does not continue a straight run.
                            if (!aFloorToSkipWasFound || !AngleIsConsideredStraight(yawAngle))
                            {
                                if (makeInstructions)
                                {
                                    instructions[languageId].Add(AngleToBody(yawAngle, doNotAddInstructionTitle, false, languageIndex) + " ");
                                    instructionsSMS[languageId].Add(AngleToBody(yawAngle, doNotAddInstructionTitle, true, languageIndex) + " ");
                                }

                                if (!importantNodePoints.Contains(pathList[i]))
                                    importantNodePoints.Add(pathList[i]);

                            }
                            aFloorToSkipWasFound = AngleIsConsideredStraight(yawAngle);
                        }

                        // Distances are recorded only for the first language, so they exist once
                        // per path. A straight continuation is added to the last entry, and a turn
                        // starts a new one.
                        if (languageId == 0) ComputeDistance(ref distances, distance, !aFloorToSkipWasFound);

                        // An "after <place>" clause goes on the sentence just added for a key
                        // node, but not when the next node is the finish node. Place names always
                        // use translation 0, whatever the language of the sentence.
                        if (nextNode != null && finishNode != nextNode && makeInstructions && importantNodePoints.Contains(currentNode))
                        {
                            if (currentNode.SinglePathReference != null)
                            {
                                var lastPoiNode = string.Empty;
                                try
                                {
                                    // Any missing destination or translation throws, and the empty
                                    // catch turns that into no clause.
                                    var dest = _mapData.Building.Destinations[currentNode.SinglePathReference.Value];
                                    if (dest.TextResource.Translations[0].Text != string.Empty)
                                    {
                                        lastPoiNode = dest.TextResource.Translations[0].Text;
                                    }
                                }
                                catch { }

                                if (lastPoiNode != string.Empty)
                                {
                                    instructions[languageId][instructions[languageId].Count - 1] += string.Format(_stringTablesNormalFindPath[languageIndex]["after"], lastPoiNode) + " ";
                                    instructionsSMS[languageId][instructionsSMS[languageId].Count - 1] += string.Format(_stringTablesCondensedFindPath[languageIndex]["after"], lastPoiNode) + " ";
                                }
                            }
                            else if (currentNode.DestinationsId.Count > 0)
                            {
                                var poiName = string.Empty;
                                foreach (var destinationId2 in currentNode.DestinationsId)
                                {
                                    try
                                    {
                                        var dest = _mapData.Building.Destinations[destinationId2];
                                        if (dest.TextResource.Translations[0].Text != string.Empty)
                                        {
                                            poiName = dest.TextResource.Translations[0].Text;
                                            break;
                                        }
                                    }
                                    catch { }
                                }

                                if (poiName != string.Empty)
                                {
                                    instructions[languageId][instructions[languageId].Count - 1] += string.Format(_stringTablesNormalFindPath[languageIndex]["after"], poiName) + " ";
                                    instructionsSMS[languageId][instructionsSMS[languageId].Count - 1] += string.Format(_stringTablesCondensedFindPath[languageIndex]["after"], poiName) + " ";
                                }
                            }
                        }

                    }
                }

                if (!usePreComputedPaths && !onlyTalkAboutFloorsInPathDescription)
                {
                    for (int k = 0; k < instructions[languageId].Count; k++) // here we put a dot and start with uppercases for the existing sentences.
                    {
                        // Each sentence is trimmed, given a capital first letter and ended with ".
                        // ". Line breaks that started or ended it before the trim are put back. An
                        // empty sentence would throw at index 0.
                        bool atStart = instructions[languageId][k].StartsWith("\n");
                        bool atEnd = instructions[languageId][k].EndsWith("\n ");
                        instructions[languageId][k] = instructions[languageId][k].Trim();
                        char c = instructions[languageId][k][0];
                        string a = c.ToString().ToUpper();
                        string b = instructions[languageId][k].Substring(1);
                        instructions[languageId][k] = a + b + ". ";
                        if (atStart) instructions[languageId][k] = "\n" + instructions[languageId][k];
                        if (atEnd) instructions[languageId][k] = instructions[languageId][k] + "\n";

                    }

                    for (int k = 0; k < instructionsSMS[languageId].Count; k++)
                    {
                        string texto = instructionsSMS[languageId][k].Trim();
                        char c = texto[0];
                        string a = c.ToString().ToUpper();
                        string b = texto.Substring(1);
                        texto = a + b + ". ";
                        instructionsSMS[languageId][k] = texto;
                    }
                }
                else if (usePreComputedPaths)
                {
                    // Takes the paths list and inserts the itinerary nodes we crafted by hand
                    var kioskId = 0;

                    if (!handicappedMode)
                    {
                        // This always reads kiosk 0. It throws KeyNotFoundException when that
                        // kiosk, the destination, the finish node or the language is missing, and
                        // the store set by SetItinerary starts empty.
                        instructions[languageId] = new List<string>(_allPathsTextsByKiosk[kioskId][destinationId].DescribedPaths[finishNode.Id][languageIndex].NormalText.Split(new string[1] { ". " }, StringSplitOptions.None));
                        instructionsSMS[languageId] = new List<string>(_allPathsTextsByKiosk[kioskId][destinationId].DescribedPaths[finishNode.Id][languageIndex].SmsText.Split(new string[1] { ". " }, StringSplitOptions.None));
                    }
                    else
                    {
                        instructions[languageId] = new List<string>(_allPathsTextsByKiosk[kioskId][destinationId].DescribedPaths[finishNode.Id][languageIndex].NormalTextDisabled.Split(new string[1] { ". " }, StringSplitOptions.None));
                        instructionsSMS[languageId] = new List<string>(_allPathsTextsByKiosk[kioskId][destinationId].DescribedPaths[finishNode.Id][languageIndex].SmsTextDisabled.Split(new string[1] { ". " }, StringSplitOptions.None));
                    }

                    // Splitting on ". " removes the separators, so they are added back to every
                    // piece except the last.
                    for (int k = 0; k < instructions[languageId].Count - 1; k++)
                    {
                        instructions[languageId][k] += ". ";
                    }
                    for (int k = 0; k < instructionsSMS[languageId].Count - 1; k++)
                    {
                        instructionsSMS[languageId][k] += ". ";
                    }
                }
                else
                {
                    var nestedLanguageId = LanguagesById[languageIndex];

                    var firstNode = pathList[0];
                    var lastNode = pathList[pathList.Count - 1];

                    var codeOfLastFloorName = _mapData.Building.Floors[lastNode.Floor].TextResource.Translations[nestedLanguageId].Text;

                    var codeOfFirstFloorName = _mapData.Building.Floors[firstNode.Floor].TextResource.Translations[nestedLanguageId].Text;

                    var description = string.Empty;

                    // Floors are compared by translated name, not by floor number. Two floors that
                    // share a name give the same-floor text.
                    if (codeOfLastFloorName == codeOfFirstFloorName)
                    {
                        description = _stringTablesNormalFindPath[languageIndex]["sameFloorText"];
                    }
                    else
                    {
                        description = string.Format(_stringTablesNormalFindPath[languageIndex]["floorDetailText"], codeOfFirstFloorName, codeOfLastFloorName);
                    }

                    instructions[languageId] = new List<string>();
                    instructions[languageId].Add(description);

                    instructionsSMS[languageId] = new List<string>();
                    instructionsSMS[languageId].Add(description);
                }

                if (languageIndex == LanguageId)
                {
                    instructionsForCurrentLanguage = instructions[languageId];
                    instructionsForSmsInCurrentLanguage = instructionsSMS[languageId];
                }
            }

            // The current language's lists are inserted at index 0. If LanguageId matches no
            // loaded table, null is inserted there.
            instructions.Insert(0, instructionsForCurrentLanguage);
            instructionsSMS.Insert(0, instructionsForSmsInCurrentLanguage);

        }

        /// <summary>
        /// Utility method to correct the distance computation in a single substituion array. Just to keep things tidy.
        /// </summary>
        /// <param name="distances"> The array with all the distance datam, indexed some way</param>
        /// <param name="distance"> The new distance to be added to the distances array</param>
        /// <param name="add"> A bool to indicate if its necessary to extend or not the new array</param>
        private static void ComputeDistance(ref List<float> distances, float distance, bool add)
        {
            // The first distance is always added as a new entry, whatever add says. After that,
            // add = false merges the leg into the last entry. For example, legs of 5, 3 (merged)
            // and 4 (added) give [8, 4].
            if (add || distances.Count == 0)
            {
                distances.Add(distance);
            }
            else
            {
                distances[distances.Count - 1] += distance;
            }
        }

        /// <summary>
        /// Search function for finding a category in the map structure
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        public static Category FindCategoryByName(string categoryName)
        {
            // The first category whose resource Name equals the argument exactly is returned, and
            // null means there is no match.
            if (_mapData.Categories == null) return null;

            foreach (var entry in _mapData.Categories)
            {
                if (entry.Value.TextResource.Name == categoryName) return entry.Value;
            }

            return null;
        }

        /// <summary>
        /// Used to set the information about the locale map structure, set a copy of the map object reference
        /// </summary>
        /// <param name="mapData">The reference to be copied into the local variable</param>
        public static void SetMapData(MapDataJsonLight mapData)
        {
            // Only the reference is stored, so later changes to mapData are seen here. This must
            // be called before DescribePath.
            _mapData = mapData;
        }

        /// <summary>
        /// Load the data for the alternative itinerary function. The kiosk itself is responsible for call this function.
        /// </summary>
        /// <param name="jsonStringTables">The string tables for the itinerary sentences, as a JSON array with one entry per language.</param>
        /// <param name="jsonCustomPath">When set to not null an empty store for the pre-described paths of the alternative itinerary is created, and those paths are used instead of computing the strings.</param>
        public static void SetItinerary(string jsonStringTables, string jsonCustomPath)
        {
            if (jsonStringTables != null && jsonStringTables.Length > 0)
            {
                BuildStringTables(jsonStringTables);
            }


            // Any non-null jsonCustomPath, even an empty one, creates an empty store, and its
            // content is not read. DescribePath then switches to the pre-described mode.
            if (jsonCustomPath != null)
            {
                try
                {
                    _allPathsTextsByKiosk = new Dictionary<int, Dictionary<int, DestinationPathData>>();
                }
                catch (Exception e)
                {
                    Logger.DebugLog(e.Message);
                    _allPathsTextsByKiosk = null;
                }
            }
        }

        /// <summary>
        /// Function used to read the string tables from the string that comes as parameter
        /// </summary>
        /// <param name="jsonRaw"></param>
       private static void BuildStringTables(string jsonRaw)
        {
            _stringTablesNormalFindPath = new Dictionary<LanguageIndex, Dictionary<string, string>>();
            _stringTablesCondensedFindPath = new Dictionary<LanguageIndex, Dictionary<string, string>>();

            // One array entry per language. Its position in the array becomes the language's id in
            // LanguagesById.
            var jsonArrayOfJson = JSON.Parse(jsonRaw).AsArray;

            // initialize the language id structures.
            Languages = new List<LanguageIndex>();
            LanguagesById = new Dictionary<LanguageIndex, int>();

            var languagePosition = 0;

            foreach (JSONNode item in jsonArrayOfJson)
            {
                var shortName = item["LanguageShortName"].Value;

                // An unknown short name gives the value IndexOf returns for a miss, cast to
                // LanguageIndex.
                Languages.Add((LanguageIndex)LanguageShortNames.IndexOf(shortName));

                LanguagesById.Add(Languages[languagePosition], languagePosition);

                var normalItineraryJsonArray = item["ItineraryNormal"].AsArray;

                var currentLanguageTable = new Dictionary<string, string>();

                // An Unknown language or a missing table skips the rest of the entry, and
                // languagePosition still moves on to the next entry. A repeated language or key
                // makes Add throw.
                if (Languages[languagePosition] == LanguageIndex.Unknown || normalItineraryJsonArray == null) { languagePosition++; continue; }
                


                foreach (JSONNode item2 in normalItineraryJsonArray)
                {
                    var key = item2["Key"].Value;
                    var value = item2["Value"].Value;
                    // The "<br />" markers in the source text become newlines. The capitalising
                    // step keeps a newline at the start or end of a sentence.
                    value = value.Replace("<br />", "\n");
                    currentLanguageTable.Add(key, value);
                }

                _stringTablesNormalFindPath.Add(Languages[languagePosition], currentLanguageTable);


                var condensedItineraryJsonArray = item["ItineraryCondensed"].AsArray;

                currentLanguageTable = new Dictionary<string, string>();

                // DescribePath reads an SMS table for every normal-table language, so a language
                // with no condensed table loses its normal table too.
                if (Languages[languagePosition] == LanguageIndex.Unknown || condensedItineraryJsonArray == null) { _stringTablesNormalFindPath.Remove(Languages[languagePosition]); languagePosition++; continue; }

                foreach (JSONNode item2 in condensedItineraryJsonArray)
                {
                    var key = item2["Key"].Value;
                    var value = item2["Value"].Value;
                    value = value.Replace("<br />", "\n");
                    currentLanguageTable.Add(key, value);
                }

                _stringTablesCondensedFindPath.Add(Languages[languagePosition], currentLanguageTable);

                languagePosition++;
            }
        }

        /// <summary>
        /// Utility function for only showing floors. Adds the floor to the pool of floors used to draw the itinerary
        /// </summary>
        /// <param name="floorId"></param>
        /// <param name="listOfFloorsUsedInPath">the list of floors after add the floor its necessary</param>
        private static void AddToFloorsList(int floorId, ref List<int> listOfFloorsUsedInPath)
        {
            var floorCount = listOfFloorsUsedInPath.Count;

            if (floorCount > 0)
            {
                for (int k = 0; k < floorCount; k++)
                {
                    // The floor is added at most once, and first-seen order is kept.
                    if (listOfFloorsUsedInPath[k] == floorId) return;
                }
            }

            listOfFloorsUsedInPath.Add(floorId);
        }

        /// <summary>
        /// Utility function for only showing floors. Adds the floor to the pool of floors used to draw the itinerary but not show it but computes the distance in the itinerary
        /// </summary>
        /// <param name="floorId"></param>
        /// <param name="listOfFloorsUsedInPath">the list of floors that should be shown after add the floor its necessary</param>
        /// <param name="listOfInvisibleFloorsUsedInPath">the list of floors after add the floor its necessary</param>
        private static void AddToInvisibleFloorsList(int floorId, ref List<int> listOfFloorsUsedInPath, ref List<int> listOfInvisibleFloorsUsedInPath)
        {
            var floorCount = listOfFloorsUsedInPath.Count;

            if (floorCount > 0)
            {
                for (int k = 0; k < floorCount; k++)
                {
                    // A floor already in the visible list is not added to the invisible list.
                    // Duplicates inside the invisible list are not checked.
                    if (listOfFloorsUsedInPath[k] == floorId)
                    {
                        return;
                    }
                }
            }

            listOfInvisibleFloorsUsedInPath.Add(floorId);
        }

        /// <summary>
        /// Determine the strings for sentence on turn the user in a specific direction, based on the computed angle for the turn.
        /// </summary>
        /// <param name="angle">The calculated angle for the turn, already converted from radians to degrees.</param>
        /// <param name="isFirstInstruction">This boolean is used to determine if the sentece must be formated as a first instruction or no.</param>
        /// <returns></returns>
        private static string AngleToBody(int angle, bool isFirstInstruction, bool forSMS, LanguageIndex currentLanguageId)
        {
            var stringtable = _stringTablesNormalFindPath;
            if (forSMS) stringtable = _stringTablesCondensedFindPath;

            // Negative angles are moved up by one turn, so -90 becomes 270. An angle at or above
            // 360, or below -360, falls through to the "error" sentence.
            if(angle < 0) angle += 360;

            if (AngleIsConsideredStraight(angle))
            {
                return (isFirstInstruction) ? stringtable[currentLanguageId]["goForward"] : stringtable[currentLanguageId]["allStraight"];
            }

            // The left and right keys are swapped between the two wordings. In this band the
            // first-instruction form uses "goRight" and the relative form uses "towardsTheLeft",
            // and the 225–315 band does the reverse. Keep the pairs together when editing.
            if (angle >= 45 && angle < 135)
            {
                return (isFirstInstruction) ? stringtable[currentLanguageId]["goRight"] :stringtable[currentLanguageId]["towardsTheLeft"];
            }

            if (angle >= 135 && angle < 225)
            {
                return (isFirstInstruction) ? stringtable[currentLanguageId]["goBackward"] : stringtable[currentLanguageId]["behindYou"];
            }

            if (angle >= 225 && angle < 315)
            {
                return (isFirstInstruction) ? stringtable[currentLanguageId]["goLeft"] : stringtable[currentLanguageId]["toTheRight"];
            }

            return stringtable[currentLanguageId]["error"];
        }

        /// <summary>
        /// Verifies if the angle is straight, based on a threshold for determining extreme cases.
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private static bool AngleIsConsideredStraight(int angle)
        {
            if(angle < 0) angle += 360;
            // Straight means within 45° either side of ahead, so [0, 45) or from 315 up. An input
            // of -10 becomes 350 and counts as straight.
            return (angle >= 0 && angle < 45) || (angle >= 315);
        }
    }
}
