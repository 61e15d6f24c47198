/*
 * Runs the map camera's zoom and the Timeline sequences placed under this object. Zoom is kept as
 * two values. currentZoom is applied at once by blending the two children of a mixing camera, and
 * Update eases it toward targetZoom every frame. Pinch gestures skip the easing by snapping both
 * values. Timelines are collected once in Awake and found by GameObject name, so the binding
 * helpers can prepare one before PlayTimeline starts it. PlayTimeline remembers that director in
 * lastTimeline, which Pause, Resume, Stop and Rebuild act on, and a coroutine polls its time to
 * fire the completion callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Cinemachine;
using Cinemachine.Timeline;
using Pelnono.TimelineLabel;

namespace Ratify
{
    public class MapDirector : MonoBehaviour
    {
        /// <summary>
        /// SetFreelookTarget moves this and freelookAnchor to the same point, but only this one
        /// becomes the camera's Follow target.
        /// </summary>
        [SerializeField] private Transform freelookTarget;
        [SerializeField] private Transform freelookAnchor;
        /// <summary>
        /// Child 0 gets weight currentZoom and child 1 gets 1 - currentZoom, so zoom 1 shows only
        /// child 0 and zoom 0 shows only child 1.
        /// </summary>
        [SerializeField] private CinemachineMixingCamera freelookCamera;

        [SerializeField] private float zoomSensitivity = 1;
        /// <summary>
        /// Converts pixels of pinch-distance change into zoom units: at 0.0001, spreading the
        /// fingers 100 px further apart adds 0.01 zoom.
        /// </summary>
        [SerializeField] private float touchZoomSensitivity = 0.0001f;
        /// <summary>
        /// Fraction of the remaining gap that Update closes each frame. From 0 toward 1 at 0.1,
        /// zoom goes 0.1, 0.19, 0.271, and so on. Because no deltaTime is used, the speed depends
        /// on frame rate.
        /// </summary>
        [SerializeField] private float zoomSpeed = 0.1f;
        /// <summary>
        /// FreelookCamera.Factor = 1 - zoom * zoomPanFactor, giving 0.9 at zoom 1 and 1 at zoom 0
        /// with the default.
        /// </summary>
        [SerializeField] private float zoomPanFactor = 0.1f;
        /// <summary>
        /// Finger positions from the last frame in which the pinch distance changed, used as the
        /// baseline for the next frame.
        /// </summary>
        private bool hasStartedPinchZoom = false;
        private Vector2 startPinchPos1 = Vector2.zero;
        private Vector2 startPinchPos2 = Vector2.zero;

        private float currentZoom = 1;
        public float CurrentZoom => currentZoom;
        private float targetZoom = 1;

        public event Action<float> OnZoomChanged;
        public event Action<float> OnTargetZoomChanged;

        public bool MousePanEnabled
        {
            get => freelookCamera.GetComponent<FreelookCamera>().enabled;
            set => freelookCamera.GetComponent<FreelookCamera>().enabled = value;
        }

        public bool EdgePanEnabled
        {
            get => freelookCamera.GetComponent<EdgePanner>().enabled;
            set => freelookCamera.GetComponent<EdgePanner>().enabled = value;
        }

        /// <summary>
        /// Gates only pinch input and SetTargetZoom. The easing in Update and direct SetZoom calls
        /// still work when this is false, which is the default.
        /// </summary>
        public bool ZoomEnabled { get; set; }

        private PlayableDirector[] timelines;
        private PlayableDirector lastTimeline;
        private Coroutine timelineCR = null;
        private Action onTimelineComplete;

        private void Awake()
        {
            // Passing true includes inactive children, so timelines can be looked up before their
            // objects are enabled.
            timelines = GetComponentsInChildren<PlayableDirector>(true);
            // Snaps target and current together so Update has nothing to ease at startup, and
            // pushes the initial weights and pan factor to the camera.
            SetZoom(1);
        }

        private void Update()
        {
            if (ZoomEnabled)
            {
                // Handle zoom
                if (Input.touchCount == 2)
                {
                    var t1 = Input.GetTouch(0);
                    var t2 = Input.GetTouch(1);
                    // On the first two-finger frame the baseline equals the current positions, so
                    // diff is 0 and nothing jumps.
                    if (!hasStartedPinchZoom)
                    {
                        hasStartedPinchZoom = true;
                        startPinchPos1 = t1.position;
                        startPinchPos2 = t2.position;
                    }

                    var oldTouchDistance = (startPinchPos1 - startPinchPos2).magnitude;
                    var currentTouchDistance = (t1.position - t2.position).magnitude;
                    // Positive when the fingers move closer, which lowers zoom. Example: 300 px
                    // shrinking to 250 px gives diff 50 and lowers zoom by 0.005.
                    var diff = oldTouchDistance - currentTouchDistance;
                    if (diff != 0)
                    {
                        var zoom = currentZoom - diff * touchZoomSensitivity;
                        // SetZoom also resets targetZoom, so the easing in Update will not pull a
                        // pinched zoom back toward an old target.
                        SetZoom(zoom);
                        if (OnTargetZoomChanged != null) OnTargetZoomChanged(zoom);
                        startPinchPos1 = t1.position;
                        startPinchPos2 = t2.position;
                    }
                }
                else hasStartedPinchZoom = false;
            }

            if (!Mathf.Approximately(currentZoom, targetZoom))
            {
                var moveSpeed = (Mathf.Abs(targetZoom - currentZoom)) * zoomSpeed;
                var zoom = Mathf.MoveTowards(currentZoom, targetZoom, moveSpeed);
                ChangeZoom(zoom);
            }
        }

        /// <summary>
        /// Pan factor is computed from the unclamped argument. The stored zoom, the camera weights
        /// and the event value are clamped to 0..1.
        /// </summary>
        private void ChangeZoom(float zoom)
        {
            freelookCamera.GetComponent<FreelookCamera>().Factor = 1 - (zoom) * zoomPanFactor;
            currentZoom = Mathf.Clamp01(zoom);
            freelookCamera.SetWeight(0, currentZoom);
            freelookCamera.SetWeight(1, 1 - currentZoom);
            if (OnZoomChanged != null) OnZoomChanged(currentZoom);
        }

        /// <summary>
        /// Only sets the goal; Update moves toward it gradually. Calls are ignored while
        /// ZoomEnabled is false.
        /// </summary>
        public void SetTargetZoom(float zoom)
        {
            if (!ZoomEnabled) return;
            targetZoom = Mathf.Clamp01(zoom);
        }

        public void SetZoom(float zoom)
        {
            ChangeZoom(zoom);
            targetZoom = currentZoom;
        }

        public void SetFreelookTarget(Vector3 target)
        {
            freelookTarget.position = target;
            freelookAnchor.position = target;
            freelookCamera.Follow = freelookTarget.transform;
        }

        /// <summary>
        /// Takes the first child camera whose Name matches; GetComponentsInChildren without an
        /// argument skips inactive objects. The named timeline and camera are expected to exist.
        /// </summary>
        public void SetTimelineCameraTarget(string timelineName, string cameraName, Transform target)
        {
            var timeline = GetTimeline(timelineName);
            var camera = timeline.GetComponentsInChildren<ICinemachineCamera>()
            .Where(x => x.Name == cameraName)
            .FirstOrDefault();
            camera.Follow = target;
            camera.LookAt = target;
        }

        /// <summary>
        /// Matches by GameObject name. Returns null when nothing matches, and the first hit in
        /// hierarchy order when names repeat.
        /// </summary>
        public PlayableDirector GetTimeline(string timelineName)
        {
            return timelines.Where(x => x.gameObject.name == timelineName).FirstOrDefault();
        }

        /// <summary>
        /// Matches a playable output by its stream name, which for Timeline outputs is the track
        /// name, and casts its source object back to the track.
        /// </summary>
        private TrackAsset GetTrack(PlayableDirector timeline, string trackName)
        {
            return timeline
            .playableAsset
            .outputs
            .Where(x => x.streamName == trackName)
            .FirstOrDefault()
            .sourceObject as TrackAsset;
        }

        /// <summary>
        /// Searches only the first TimelineLabelTrack among the root tracks and returns the clip
        /// with the given display name.
        /// </summary>
        public TimelineClip GetEventClip(string timelineName, string clipName)
        {
            var timeline = GetTimeline(timelineName);
            var track = (timeline.playableAsset as TimelineAsset)
            .GetRootTracks()
            .Where(x => x is TimelineLabelTrack)
            .FirstOrDefault();
            var clip = track.GetClips().Where(x => x.displayName == clipName).FirstOrDefault();
            return clip;
        }

        /// <summary>
        /// clipIndex is the position in the track's GetClips order. Setting the exposed reference
        /// on the director makes that control clip drive target instead of its authored object.
        /// </summary>
        public void SetControlTrackTarget(string timelineName, string trackName, int clipIndex, GameObject target)
        {
            PlayableDirector timeline = GetTimeline(timelineName);
            TrackAsset track = GetTrack(timeline, trackName);
            ControlPlayableAsset controller = track.GetClips().ElementAt(clipIndex).asset as ControlPlayableAsset;
            timeline.SetReferenceValue(controller.sourceGameObject.exposedName, target);
        }

        public void SetCinemachineShot(string timelineName, string trackName, int clipIndex, CinemachineVirtualCameraBase camera)
        {
            PlayableDirector timeline = GetTimeline(timelineName);
            TrackAsset track = GetTrack(timeline, trackName);
            CinemachineShot shot = track.GetClips().ElementAt(clipIndex).asset as CinemachineShot;
            timeline.SetReferenceValue(shot.VirtualCamera.exposedName, camera);
        }

        /// <summary>
        /// Works on lastTimeline, so PlayTimeline must have run first. The current time is saved
        /// and restored around the graph rebuild so that binding or reference changes take effect
        /// without moving the playhead.
        /// </summary>
        public void Rebuild()
        {
            var timeline = lastTimeline;
            // Keep track of the playables current state
            var time = timeline.time;
            // Rebuild the graph
            timeline.RebuildGraph();
            timeline.time = time;
        }

        public void SetTimelineBinding(string timelineName, string trackName, UnityEngine.Object value)
        {
            var timeline = GetTimeline(timelineName);
            var track = GetTrack(timeline, trackName);
            timeline.SetGenericBinding(track, value);
        }

        /// <summary>
        /// Stopping first matters because the waiting coroutine reads onTimelineComplete only when
        /// it finishes. If it survived, it would invoke the new callback for the old timeline.
        /// </summary>
        public void PlayTimeline(string timelineName, Action onComplete = null)
        {
            StopTimeline();
            lastTimeline = timelines.Where(x => x.gameObject.name == timelineName).FirstOrDefault();
            onTimelineComplete = onComplete;
            lastTimeline.Play();
            timelineCR = StartCoroutine(WaitTimelineComplete_CR(lastTimeline));
        }

        /// <summary>
        /// Checks once per frame end and invokes the callback once time reaches duration.
        /// </summary>
        private IEnumerator WaitTimelineComplete_CR(PlayableDirector director)
        {
            while (director.time < director.duration)
            {
                yield return new WaitForEndOfFrame();
            }
            onTimelineComplete?.Invoke();
        }

        /// <summary>
        /// Setting speed to 0 freezes time, so the completion coroutine keeps waiting until
        /// ResumeTimeline restores speed 1.
        /// </summary>
        public void PauseTimeline()
        {
            if (lastTimeline != null)
            {
                lastTimeline.playableGraph.GetRootPlayable(0).SetSpeed(0);
            }
        }

        public void ResumeTimeline()
        {
            if (lastTimeline != null)
            {
                lastTimeline.playableGraph.GetRootPlayable(0).SetSpeed(1);
            }
        }

        /// <summary>
        /// Works on any timeline by name, not just lastTimeline.
        /// </summary>
        public void SetTime(string timelineName, double time)
        {
            var timeline = GetTimeline(timelineName);
            timeline.time = time;
        }

        /// <summary>
        /// Does not invoke the completion callback and leaves lastTimeline set, so Pause, Resume
        /// and Rebuild still target it.
        /// </summary>
        public void StopTimeline()
        {
            if (lastTimeline != null)
            {
                lastTimeline.Stop();
            }
            if (timelineCR != null)
            {
                StopCoroutine(timelineCR);
                timelineCR = null;
            }
        }
    }
}
