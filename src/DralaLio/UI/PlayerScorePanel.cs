/*
 * Runs one player's score track: it builds a row of score points, animates their reveal, and moves
 * a token along them as the score changes. SetupScoreBoard creates the points and sets maxScore.
 * RevealBoard hides the points, fades the panel in, and then reveals them one by one. SetScore
 * lights the points up to the current score and places the token. AddPoints runs MoveForward once
 * per gained point and then marks the point where the token lands. All of these share the score
 * field, which serves directly as an index into scoreBoardPoints. In a tie-breaker the track runs
 * three points past the goal.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.ParticleSystemJobs;
using UnityEngine.UI;

namespace DralaLio.UI
{
    using System.Collections;
    using System.Collections.Generic;

    using DG.Tweening;
    using FMODUnity;


    public class PlayerScorePanel : MonoBehaviour, MMEventListener<DralaLioEvent> 
    {
        public List<ScoreBoardPoint> scoreBoardPoints;

        
        public List<PointPlayerPanel> points;
        
        public Image background, moneyFill, icon;
        public int panelIndex;
        
        public int score, maxScore, extraPoint;
        public byte playerId;

        public Color color;

        public Transform pointHolder;

        public string increaseSoundEvent = "";
        public string gainPointSoundEvent = "";
        public string gainPointIterationName = "";

        private FMOD.Studio.PARAMETER_ID gainPointIterationId;

        public EventReference revealSound;

        private SoundPlayer _soundPlayer;
        private PlayerToken _playerToken;
        
        public float randomAngleRange = 2.5f;

        public Vector2 randomPosOffsetRange = new Vector2(50f, 30f);
        
        public int punchVibration;
        public float punchScale;
        public float punchDuration;
        public float punchRotScale;
        public int punchRotVibration;
        
        public int punchVibrationMaxScore;
        public float punchScaleMaxScore;
        public float punchDurationMaxScore;
        
        public int punchVibrationSteppedOn;
        public float punchScaleSteppedOn;
        public float punchDurationSteppedOn;

        public float timeToRevealScoreBoard = 0.6f;
        
        public List<Sprite> backgroundSprites;
        
        public Tween translateTween;
        
        public CanvasGroup canvasGroup;

        public SoundPlayer SoundPlayer {
	        get {
		        if (_soundPlayer == null) {
			        _soundPlayer = GetComponent<SoundPlayer>();
		        }

		        return _soundPlayer;
	        }
	        set => _soundPlayer = value;
        }

        public PlayerToken MyPlayerToken {
	        get {
		        if (_playerToken == null) {
			        _playerToken = GetComponentInChildren<PlayerToken>();
		        }

		        return _playerToken;
	        }
	        set => _playerToken = value;
        }
        /// <summary>
        /// A running move is killed without completing, so the panel starts its new move from
        /// wherever it stopped. Only local Y is tweened.
        /// </summary>
        public void Translate( Vector3 pos, float duration ) {
	        if (translateTween != null && translateTween.IsActive()) {
		        translateTween.Kill(false);
		        translateTween = null;
	        }
	        translateTween = transform.DOLocalMoveY(pos.y, duration);
        }
        
        // This function is called when you set up the score board
        // Based on distanceBetweenSpecials, one special point will be added between every X-th point in the maxPoints.
        // if X is equal and smaller than maxPoints, as last point will also be a Special but it will be handled as Goal and white flag will pop up next to it if the player gets the goal
        public void SetupScoreBoard(int maxPoints, int distanceBetweenSpecials = -1)
        {
	        // Example with maxPoints 5 and distanceBetweenSpecials 2: index 0 is Start, 1 Basic, 2
	        // Special, 3 Basic, 4 Basic, 5 Goal. With the default of -1 the counter never matches,
	        // so no Special points are made.
	        var pointsSinceSpecial = 0;
	        extraPoint = LevelManagerClient.Instance.isTieBreaker ? 3 : 0;

	        var prefab = SingletonMB<GameType>.Instance.gameGeneralData.scoreBoardPointPrefab.GetComponent<ScoreBoardPoint>();

	        // The loop bound is inclusive, so it creates maxPoints + extraPoint + 1 points and
	        // index i lines up with score i. In a tie-breaker, indices after the Goal continue the
	        // Special and Basic pattern.
	        for (var i = 0; i <= maxPoints + extraPoint; i++) {

		        var scoreBoardPoint = Instantiate(prefab, pointHolder);

		        if (i == 0) {
			        scoreBoardPoint.Setup( ScoreDotType.Start );
			        pointsSinceSpecial++;
		        }
		        else if (i == maxPoints ) {
			        scoreBoardPoint.Setup( ScoreDotType.Goal );
		        }
		        else if (pointsSinceSpecial == distanceBetweenSpecials) {
			        pointsSinceSpecial = 0;
			        scoreBoardPoint.Setup( ScoreDotType.Special );
		        }
		        else {
			        scoreBoardPoint.Setup( ScoreDotType.Basic );
			        pointsSinceSpecial++;
		        }
              
		        scoreBoardPoints.Add(scoreBoardPoint);
	        }

	        // maxScore excludes the tie-breaker extras, so the Goal index is always maxScore.
	        maxScore = maxPoints;
        }

        // Does a score board reveal animation, reveals one point at a time
        public IEnumerator RevealBoard(float delay = 0f) {
	        foreach (var point in scoreBoardPoints) {
		        point.Hide();
	        }

	        // The panel starts transparent at 2.2 times its size. After the delay it fades and
	        // shrinks to normal size over 0.3 s.
	        canvasGroup.alpha = 0;
	        transform.localScale = Vector3.one * 2.2f;
	        yield return new WaitForSeconds( delay );
	        
	        SoundPlayer.PlaySound(revealSound.Guid);
	        
	        canvasGroup.DOFade( 1, 0.3f ).SetEase( Ease.InQuart );
	        transform.DOScale( Vector3.one, 0.3f ).SetEase( Ease.InQuart );
	        
	        // This wait is counted from the end of the first wait and lasts delay + 0.3 s. With a
	        // delay of 0.5, the points start revealing 1.3 s after the call.
	        yield return new WaitForSeconds( delay + 0.3f );

	        
	        foreach (var point in scoreBoardPoints) {
		        point.Reveal();
		        
		        // Each point takes timeToRevealScoreBoard / maxScore; for example, 0.6 / 5 = 0.12
		        // s. Tie-breaker extras use the same step, so the whole reveal runs longer than
		        // timeToRevealScoreBoard.
		        yield return new WaitForSeconds( timeToRevealScoreBoard / maxScore );
		        // At the Goal the loop waits one more step and then waits for the flag tween to
		        // finish before revealing the next point.
		        if (point.GetDotType() == ScoreDotType.Goal) {
			        // also wait one point reveal time so that flag pops up with the same delay as point icon came up
			        yield return new WaitForSeconds( timeToRevealScoreBoard / maxScore );
			        yield return point.RevealFlag().WaitForCompletion();
		        }
	        }
        }

        public void UpdateTokenPos() {
	        PlaceTokenOn(score);
        }

        public void PlaceTokenOn(int pointIdx)
        {
	        // Negative indices are ignored. An index past the end is clamped to the last point. On
	        // an empty list the retry uses -1 and returns here.
	        if (pointIdx < 0) return;

            if (pointIdx >= scoreBoardPoints.Count) {
                PlaceTokenOn(scoreBoardPoints.Count-1);
                return;
            }
            
            MyPlayerToken.SetAnchoredPos(scoreBoardPoints[pointIdx].GetComponent<RectTransform>().anchoredPosition);
        }

        public void SetMaxPoint( int max ) {
	        // This hides the entries of the points list, not scoreBoardPoints, from index max to
	        // the end.
	        for (int i = max; i < points.Count; i++) {
		        points[i].gameObject.SetActive( false );
	        }
        }

        [ContextMenu("MoveForward")]
        public void callMoveForward() {
	        StartCoroutine( MoveForward() );
        }
        
        // This function is for the increment of the player token by 1 unit on the score board. 
        // It also updates other important things like activating special points add last bonus points in case of a tie-breaker round
        public IEnumerator MoveForward() {
	        score++;
	        // By default the target is the Goal point. Outside a tie-breaker, a score past
	        // maxScore keeps the token on the Goal.
	        var lastRevealedPoint = scoreBoardPoints[maxScore];
	        
	        if (score < maxScore || LevelManagerClient.Instance.isTieBreaker ) {
		        // Before the Goal, or in a tie-breaker, the target is the point at the new score,
		        // clamped to the last index. For example, with 9 points a score of 10 targets
		        // index 8.
		        lastRevealedPoint = scoreBoardPoints[Mathf.Min(score, scoreBoardPoints.Count - 1)];
	        }
	        var lastRevealedPointTransform = lastRevealedPoint.GetComponent<RectTransform>();
	        
	        var tween = MyPlayerToken.BounceTo(lastRevealedPointTransform);

	        // The larger pulse fires on reaching the Goal outside a tie-breaker, or on reaching
	        // maxScore + 3, which is the last tie-breaker point. Every other step gets the smaller
	        // pulse.
	        if ((score == maxScore && !LevelManagerClient.Instance.isTieBreaker)
	            || ( score == maxScore + 3)) {
		        tween.OnComplete(PulseOnMaxScore);
	        }
	        else {
		        tween.OnComplete(PulseOnPointGained);
	        }
	        
	        // BounceTo returns the vertical tween, so this waits for the bounce to finish. It then
	        // waits one more frame.
	        yield return tween.WaitForCompletion();
	        yield return 0;
        }

        // this function is called when the players get bonus points
        // when they get into the special points they get X points and bounce from X points to the X+1 point
        // followed by X+2, X+3 ... till X+N and stop at the X+N point
        public IEnumerator AddPoints( int points, int iteration ) {
	        // The sound parameter is linked once, before the loop. Each played sound then passes
	        // an iteration value that is one higher than the last.
	        SoundPlayer.LinkEventWithParameter(gainPointSoundEvent, gainPointIterationName, ref gainPointIterationId);
	        // The token is snapped to the current score first, so the bounces start from the right
	        // point.
	        UpdateTokenPos();
			yield return new WaitForEndOfFrame();
	        for (var i = 0; i < points; i++) {
		        SoundPlayer.PlaySound( gainPointSoundEvent, ref gainPointIterationId, iteration++);
		        yield return StartCoroutine(MoveForward());
		        // && binds tighter than ||, so the test is score < maxScore, or tie-breaker with
		        // score below the last index.
		        if (score < maxScore || LevelManagerClient.Instance.isTieBreaker && score < scoreBoardPoints.Count - 1) {
			        scoreBoardPoints[score].SteppedOn();
		        }
		        else {
			        scoreBoardPoints[Mathf.Min(score, scoreBoardPoints.Count - 1)].LandedOn();
			        // The remaining points are added without animation. Example: maxScore 5, score
			        // 3, gaining 4 points outside a tie-breaker: the first step reaches 4, the
			        // second reaches 5 and lands, and score becomes 5 + 2 = 7 while the token
			        // stays on the Goal.
			        score += points - (i+1);
			        break;
		        }
	        }

	        // With zero points the loop does not run, so the token bounces on its current point to
	        // show the turn.
	        if (points == 0) {
		        yield return StartCoroutine( BounceInPlace() );
	        }

	        yield return new WaitForSeconds(0.15f);
        }
        
        [Obsolete]
        public IEnumerator AddPoints( int points, int rank, int iteration ) {
	        UpdateTokenPos();
	        yield return StartCoroutine(MyPlayerToken.RevealRank(rank));
	        yield return StartCoroutine( AddPoints( points, iteration ) );
        }

        // When the player looses a point, this function is used to make the token move back by 1 unit
        public void DecreaseScore() {

	        // Only the score and the matching points entry change, and the token is not moved.
	        // Example: score 3 becomes 2, and points[2] plays its depop.
	        if (score >= 1) {
				score--;
				points[score].PlayDepopAnim();
	        }
        }

        public IEnumerator UpdateTokenAfterFrame()
        {
            // Waiting until the end of the frame means the token is placed from the point
            // positions as they stand at that time.
            yield return new WaitForEndOfFrame();
            UpdateTokenPos();
        }
        
        public IEnumerator BounceInPlace() {
	        
	        // The target is the point at the current score. BounceTo only tweens X, so the token
	        // hops and comes back down in place.
	        var lastRevealedPointTransform = scoreBoardPoints[score].GetComponent<RectTransform>();
	        
	        var tween = MyPlayerToken.BounceTo(lastRevealedPointTransform);
	        tween.OnComplete(PulseOnLandOn);
	        yield return tween.WaitForCompletion();
	        
	        yield return 0;
        }

        public void PulseOnPointGained() {
	        // Elasticity 1 makes the punch swing fully past the rest value. Scale and rotation
	        // punches share punchDuration, so they end together.
	        transform.DOPunchScale(punchScale * Vector3.one, punchDuration, punchVibration, 1);
	        transform.DOPunchRotation(punchRotScale * Vector3.one, punchDuration, punchRotVibration, 1);
        }
        
        public void PulseOnMaxScore() {
	        transform.DOPunchScale(punchScaleMaxScore * Vector3.one, punchDurationMaxScore, punchVibrationMaxScore, 1);
        }
        
        public void PulseOnLandOn() {
	        transform.DOPunchScale(punchScaleSteppedOn * Vector3.one, punchDurationSteppedOn, punchVibrationSteppedOn, 1);
        }

        private void PlayIncreaseSound()
        {
        }

        public IEnumerator Reveal()
        {
	        yield return StartCoroutine(Reveal(0));
        }
        
        public IEnumerator Reveal( int delay )
        {
	        yield return new WaitForSeconds(delay); 
        }

        public void SetScore(int newScore) {

	        // Nothing happens until SetupScoreBoard has created the points.
	        if (scoreBoardPoints.Count == 0) return;
	        
	        score = newScore;
	        
	        // The color and icon change only when the player is found. Otherwise the color already
	        // on the panel is used.
	        if (SingletonMB<LevelManagerClient>.Instance.Players.TryGetValue( playerId, out var player )) {
		        color = player.SetupData.colorPalette.scorePanelBackground;
		        MyPlayerToken.SetIcon(player.SetupData.Icon);
	        }
	        
	        // The int version of Random.Range excludes the upper bound, so every index it returns
	        // is valid.
	        background.sprite = backgroundSprites[UnityEngine.Random.Range(0,backgroundSprites.Count)]; 
	        background.color = color;
	        
	        // The tilt is within plus or minus half of randomAngleRange; for example, 2.5 gives a
	        // value from -1.25 to 1.25 degrees.
	        transform.eulerAngles = new Vector3(0,0,UnityEngine.Random.Range(-randomAngleRange/2,randomAngleRange/2));

	        // Points 0 through score are lit, inclusive, so a score of 3 lights four points. The
	        // loop stops at the end of the board.
	        for (int i = 0; i <= score; i++) {
		        if (i >= scoreBoardPoints.Count) break;
		        scoreBoardPoints[i].LightUp();
	        }
	        UpdateTokenPos();
        }

        public void SetCrown() {
	        MyPlayerToken.SetCrown();
        }
        
        public void OnMMEvent(DralaLioEvent dralaLioEvent) {
        }
        
        protected virtual void OnEnable()
        {
	        this.MMEventStartListening();
        }

        protected virtual void OnDisable()
        {
	        this.MMEventStopListening();
        }
        
    }
}
