using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

/// <summary>
/// Playing and Stopping BGM, Sound and Voice
/// 
/// </summary>
public class AudioManager : EngineSingleton<AudioManager> {
	/// <summary>
	/// 再生する音の種類
	/// </summary>
	private enum SoundType {
		/// <summary>
		/// システム効果音
		/// </summary>
		System,
		/// <summary>
		/// 音声
		/// </summary>
		Voice
	}


	/// <summary>
	///Mixier of My Group name
	/// </summary>
	public AudioMixer AudioMixier;
	/// <summary>
	///MusicGroupのGroup名
	/// </summary>
	public string MusicGroupName;
	/// <summary>
	///SoundGroupのGroup名
	/// </summary>
	public string SoundGroupName;
	/// <summary>
	///VoiceGroupのGroup名
	/// </summary>
	public string VoiceGroupName;

	/// <summary>
	///AudioMixerの各Audioの MasterVolume の公開変数名
	/// </summary>
	public string MasterVolumeParamName;

	/// <summary>
	/// AudioMixerの各Audioの MusicVolume の公開変数名
	/// </summary>
	public string MusicVolumeParamName;

	/// <summary>
	/// AudioMixerの各Audioの SoundVolume の 公開変数名
	/// </summary>
	public string SoundVolumeParamName;

	/// <summary>
	/// AudioMixerの各Audioの VoiceVolume の 公開変数名
	/// </summary>
	public string VoiceVolumeParamName;

	/// <summary>
	/// BGMのAssetBundle名
	/// </summary>
	public string[] BuiltInMusicAssets;

	/// <summary>
	/// 効果音のAssetBundle名
	/// </summary>
	public string[] BuiltInSoundAssets;

	/// <summary>
	/// 音声のAssetBundle名
	/// </summary>
	public string[] BuiltInVoiceAssets;

	/// <summary>
	/// 起動後にダウンロードされるBGMのAssetBundle名
	/// </summary>
	public string[] MusicAssets;

	/// <summary>
	/// 起動後にダウンロードされる効果音のAssetBundle名
	/// </summary>
	public string[] SoundAssets;

	/// <summary>
	/// 起動後にダウンロードされる音声のAssetBundle名
	/// </summary>
	public string[] VoiceAssets;


	/// <summary>
	/// The AudioSource pools are filled once in Awake from the child sources whose mixer group name
	/// matches SoundGroupName or VoiceGroupName.
	/// </summary>
	private List<AudioSource> systemAudioSources;
	private List<AudioSource> voiceAudioSources;

	/// <summary>
	/// musics and sounds are indexed by id and can be sparse, because RegisterAudioClips places
	/// each bundle at its own Index offset.
	/// </summary>
	private AudioClip[] musics;
	private AudioClip[] sounds;
	// 音声はSoundCounterで管理しているIDが連続してないので Listで管理
	private List<AudioClip> voiceList;
	
	private float masterVolume = 1.0f;
	private float musicVolume = 1.0f;
	private float soundVolume = 1.0f;
	private float voiceVolume = 1.0f;
	
	/// <summary>
	/// The -1 starting values never equal a real volume, so the first Update always pushes all four
	/// volumes to the mixer.
	/// </summary>
	private float lastMasterVolume = -1.0f;
	private float lastMusicVolume = -1.0f;
	private float lastSoundVolume = -1.0f;
	private float lastVoiceVolume = -1.0f;
	
	/// <summary>
	/// These store the last pool index used; the next play takes the following slot round-robin and
	/// overwrites whatever that slot is playing.
	/// </summary>
	private int lastUsedSystemAudioSourceIndex = -1;
	private int lastUsedVoiceAudioSourceIndex = -1;//voice Init
	
	/// <summary>
	/// BGMの音量を下げている途中か
	/// </summary>
	private bool isBgmFadingOut;

	/// <summary>
	/// 再生しているBGMの音量
	/// </summary>
	private float bgmVolume;
	/// <summary>
	/// BGMの音量を変化中、開始時の音量
	/// </summary>
	private float bgmVolumeFrom;

	/// <summary>
	/// BGMの音量を変化中、終了時の音量
	/// </summary>
	private float bgmVolumeTo;

	/// <summary>
	/// BGMの音量変化中、変化終了時の音量に至るまでの進捗
	/// </summary>
	private float bgmFadeRate;

	/// <summary>
	/// 現在のBGMの音量変化時間
	/// </summary>
	private float bgmFadeTime;

	/// <summary>
	/// 再生するBGMの番号
	/// </summary>
	public int BgmId = -1;

	/// <summary>
	/// 内部実装用
	/// </summary>
	private int internalBgmId = -1;

	/// <summary>
	/// 流したい時間
	/// </summary>
	private float reqFadeTime;

	/// <summary>
	/// 流したいBGMの番号
	/// </summary>
	private int reqBgmId = -1;

	/// <summary>
	///サウンドマスターの音量 公開
	/// </summary>
	public static float MasterVolume
	{
		get
		{
			// Every static accessor goes through Instance, so calling one before the manager
			// exists creates it.
			return AudioManager.Instance.masterVolume;
		}
		set
		{
			AudioManager.Instance.masterVolume = value;
		}
	}

	/// <summary>
	/// BGMマスターの音量 公開
	/// </summary>
	public static float MusicVolume
	{
		get
		{
			return AudioManager.Instance.musicVolume;
		}
		set
		{
			AudioManager.Instance.musicVolume = value;
		}
	}

	/// <summary>
	/// 効果音マスターの音量 公開
	/// </summary>
	public static float SoundVolume
	{
		get
		{
			return AudioManager.Instance.soundVolume;
		}
		set
		{
			AudioManager.Instance.soundVolume = value;
		}
	}

	/// <summary>
	/// 音声マスターの音量 公開
	/// </summary>
	public static float VoiceVolume
	{
		get
		{
			return AudioManager.Instance.voiceVolume;
		}
		set
		{
			AudioManager.Instance.voiceVolume = value;
		}
	}

	/// <summary>
	/// システムからの効果音再生の依頼を無視するかどうか
	/// </summary>
	public static bool IgnoreSystemSoundRequest { get; set; }

	/// <summary>
	/// BGMが再生中
	/// </summary>
	public static bool IsBgmPlaying
	{
		get
		{
			// This becomes false only after a fade-out finishes or an id fails to load, so it
			// stays true during a fade-out.
			return AudioManager.Instance.BgmId >= 0;
		}
	}
	
	/// <summary>
	/// BGM再生
	/// </summary>
	public static void PlayBgm(int musicId , float fadeTime = 0f, bool isOldBgmStop = false)
	{
		// A crossfade is used only when a track is playing and fadeTime is positive; otherwise the
		// new track starts at once and fades in from zero.
		if  ( isOldBgmStop == true && AudioManager.IsBgmPlaying == true && fadeTime > 0f){
			AudioManager.Instance.reqChangeBgm(musicId, fadeTime);
		} else {
			AudioManager.Instance.playBgm(musicId , fadeTime );
		}

	}
	
	/// <summary>
	/// BGMストップ
	/// </summary>
	public static void StopBgm(float fadeTime = 0f)
	{
		AudioManager.Instance.stopBgm( fadeTime );
	}


	
	/// <summary>
	/// BGM再生
	/// </summary>
	private void playBgm(int musicId , float fadeTime)
	{
		// ひとまず単純なフェイドイン・フェイドアウトで実装。
		
		this.BgmId = musicId;
		this.isBgmFadingOut = false;
		// Volume restarts at 0 even if a track is already audible, so switching with playBgm drops
		// the sound and fades it back in.
		this.bgmVolume		= 0.0f;
		this.bgmVolumeFrom	= 0.0f;
		this.bgmVolumeTo	= 1.0f;
		this.bgmFadeRate	= 0.0f;
		this.bgmFadeTime	= fadeTime;

		// Clearing the pending request stops an earlier queued change from starting after this
		// track.
		this.reqBgmId		= -1;
		this.reqFadeTime	= 0.0f;
	}
	
	/// <summary>
	/// BGM停止
	/// </summary>
	private void stopBgm(float fadeTime)
	{
		this.isBgmFadingOut		= true;
		// The fade starts from the current level, so stopping during a fade-in does not jump up to
		// full volume.
		this.bgmVolumeFrom	= this.bgmVolume;
		this.bgmVolumeTo	= 0.0f;
		this.bgmFadeRate	= 0.0f;
		this.bgmFadeTime	= fadeTime;
	}
	/// <summary>
	/// 次の曲を再生
	/// </summary>
	/// <param name="musicId">Music identifier.</param>
	/// <param name="fadeTime">Fade time.</param>
	private void reqChangeBgm(int musicId , float fadeTime)
	{
		this.reqBgmId = musicId;
		this.reqFadeTime = fadeTime;
		// The queued track is started by Update only when this fade-out reaches zero.
		stopBgm(fadeTime);
	}

	/// <summary>
	/// BGMを一時停止
	/// </summary>
	public static void PauseBgm()
	{
	}
	
	/// <summary>
	/// システム側に使われる効果音を再生
	/// </summary>
	/// <returns>再生ができた場合はチャンネル番号、できなかった場合は-1＊管理IDのはず</returns>
	/// <param name="soundId">SoundId</param>
	/// <param name="pitch">ピッチ　音声は通常Pitch１</param>
	/// <param name="forcePlay">システムの効果音再生を行わない設定／forePlayがtrueなら再生する</param>
	public static int PlaySystemSound(int soundId, float pitch = 1.0f, bool forcePlay = false)
	{
		return AudioManager.Instance.playAudioSource(soundId, pitch, 0.0f, forcePlay, SoundType.System);
	}
	
	/// <summary>
	/// システム側に使われる効果音を再生
	/// </summary>
	/// <returns>再生ができた場合はチャンネル番号、できなかった場合は-1＊管理IDのはず</returns>
	/// <param name="soundId">SoundId</param>
	/// <param name="delay">Delay.</param>
	/// <param name="pitch">ピッチ　音声は通常Pitch１</param>
	/// <param name="forcePlay">システムの効果音再生を行わない設定／forePlayがtrueなら再生する</param>
	public static int PlaySystemSoundDelayed(int soundId, float delay, float pitch = 1.0f, bool forcePlay = false)
	{
		return AudioManager.Instance.playAudioSource(soundId, pitch, delay, forcePlay, SoundType.System);
	}
	
	/// <summary>
	/// システム側に使われる効果音を停止
	/// </summary>
	/// <returns>停止できたかどうか</returns>
	/// <param name="channel">PlayAudioSourceの引数から返される、位置情報＊管理IDのはず</param>
	public static bool StopSytemSound(int channel)
	{
		return AudioManager.Instance.stopSystemSound(channel);
	}



	/// <summary>
	/// システム側に使われる効果音が指定のSE IDが再生中かチェック
	/// </summary>
	/// <returns>再生中かどうか</returns>
	/// <param name="soundId">SoundId(SE ID)</param>		
	public static bool IsPlaySystemSound(int soundId)
	{
		return AudioManager.Instance.isPlayAudioSource(soundId, AudioManager.SoundType.System);
	}	
	/// <summary>
	/// システム側に使われる効果音か指定のチャンネルが再生中かチェック
	/// </summary>
	/// <returns>再生中かどうか</returns>
	/// <param name="channel">PlayAudioSourceの引数から返される、位置情報＊管理IDのはず</param>
	public static bool IsPlayingSystemSound(int channel)
	{
		return AudioManager.Instance.isPlayingSystemSound(channel);
	}

	
	
	
	/// <summary>
	/// VOICE再生
	/// </summary>
	/// <returns>再生ができた場合はチャンネル番号、できなかった場合は-1＊管理Indexのはず</returns>
	/// <param name="soundName">Sound name</param>
	/// <param name="pitch">ピッチ　音声は通常Pitch１</param>
	/// <param name="forcePlay">システムの効果音再生を行わない設定／forePlayがtrueなら再生する</param>
	public static int PlayVoice(string soundName, float pitch = 1.0f, bool forcePlay = false)
	{
		int soundId = AudioManager.GetVoiceId(soundName);
		return AudioManager.Instance.playAudioSource(soundId, pitch, 0.0f, forcePlay, SoundType.Voice);
	}


	public static int PlayRandomlyVoice(params string[] args)
	{
		// Returns -1 for a null or empty argument list, matching the failure value used by the
		// play methods.
		if (args == null || args.Length == 0)
		{
			return -1;
		}

		// 音声を輪番にしないのであればここでよしなにやる
		int index = UnityEngine.Random.Range(0, args.Length);
		return AudioManager.PlayVoice(args[index]);
	}

	/// <summary>
	/// VOICE再生
	/// </summary>
	/// <returns>再生ができた場合はチャンネル番号、できなかった場合は-1＊管理IDのはず</returns>
	/// <param name="soundName">Sound name</param>
	/// <param name="delay">Delay.</param>
	/// <param name="pitch">ピッチ　音声は通常Pitch１</param>
	/// <param name="forcePlay">システムの効果音再生を行わない設定／forePlayがtrueなら再生する</param>
	public static int PlayVoiceDelayed(string soundName, float delay, float pitch = 1.0f, bool forcePlay = false)
	{
		int soundId = AudioManager.GetVoiceId(soundName);
		return AudioManager.Instance.playAudioSource(soundId, pitch, delay, forcePlay, SoundType.Voice);
	}
	
	/// <summary>
	/// VOICE停止
	/// </summary>
	/// <returns>停止できたかどうか</returns>
	/// <param name="channel">PlayAudioSourceの引数から返される、位置情報＊管理IDのはず</param>
	public static bool StopVoice(int channel)
	{
		return AudioManager.Instance.stopVoice(channel);
	}
	
	/// <summary>
	/// 再生中の音声を全部停止
	/// </summary>
	public static void StopAllVoice()
	{
		AudioManager.Instance.stopAllVoice();
	}
	
	
	/// <summary>
	/// AudioSource
	/// </summary>
	/// <returns></returns>
	/// <param name="soundId">SoundId.</param>
	/// <param name="pitch">Pitch.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="forcePlay">システムの効果音再生を行わない設定／forePlayがtrueなら再生する</param>
	/// <param name="type">再生する音の種類</param>
	private int playAudioSource(int soundId, float pitch, float delay, bool forcePlay, SoundType type = SoundType.System)
	{
		// This check applies to voices too, not only to system sounds.
		if (IgnoreSystemSoundRequest == true && forcePlay == false){
			return -1;
		}

		int audioSourceIndex = -1;
		AudioClip clip = null;

		switch (type) {
		case SoundType.System:
		{
			clip = AudioManager.GetSoundAudioClip(soundId);
			audioSourceIndex = this.playAudioSourceBase (ref this.systemAudioSources , ref clip , ref this.lastUsedSystemAudioSourceIndex , pitch , delay , forcePlay );
			break;
		}
		case SoundType.Voice:
		{
			clip = AudioManager.GetVoiceAudioClip(soundId);
			audioSourceIndex = this.playAudioSourceBase (ref this.voiceAudioSources , ref clip , ref this.lastUsedVoiceAudioSourceIndex , pitch , delay , forcePlay );
			break;
		}

		}//end switch(type)

		if (clip == null) {
			TraceLog ();//失敗
		}
		
		return audioSourceIndex;
	}//end playAudioSource



	/// <summary>
	/// Returns the pool index that was used, or -1 when there is no pool, no clip, or the slot is
	/// null; in that last case channelIndex is left unchanged.
	/// </summary>
	private int playAudioSourceBase(ref List<AudioSource> audioSourceList, ref AudioClip clip , ref int channelIndex, float pitch, float delay, bool forcePlay ) {
		int index = -1;
		if (audioSourceList == null || clip == null) {
			return -1;
		}

		if (audioSourceList.Count > 0) {
			AudioSource audioSource = null;
			int nextIndex = channelIndex + 1;
			// Wraps around, for example with 4 sources and last index 3 the next slot is 0.
			if (nextIndex >= audioSourceList.Count) nextIndex = 0;
			audioSource = audioSourceList[nextIndex];
			
			if (audioSource != null) {
				audioSource.pitch = pitch;
				audioSource.clip = clip;
				if (delay > 0.0f) {
					audioSource.PlayDelayed(delay);
				} else {
					audioSource.Play();
				}
				index = nextIndex;
				// This is written back through ref so the caller's round-robin field moves
				// forward.
				channelIndex = index;//最後に使われたチャネルを記録
			}
		}
		return index;
	}

	private bool isPlayAudioSource(int soundId, AudioManager.SoundType type = SoundType.System)
	{
		AudioClip clip = null;
		switch (type) 
		{
		case SoundType.System:
			{
				clip = AudioManager.GetSoundAudioClip(soundId);
				return this.isPlayAudioSourceBase (ref this.systemAudioSources, ref clip);
				
			}
		case SoundType.Voice:
			{

				clip = AudioManager.GetVoiceAudioClip(soundId);
				return this.isPlayAudioSourceBase (ref this.voiceAudioSources, ref clip);
			}
		}//end switch(type)
		return false;
	}//end isPlayAudioSource

	private bool isPlayAudioSourceBase(ref List<AudioSource> audioSourceList, ref AudioClip clip) {
		if (audioSourceList == null) {
			return false;
		}
		
		for (int i = 0; i < audioSourceList.Count; i++) {
			if (audioSourceList[i] == null) continue;
			
			// Only the first source holding this clip is checked, so a later copy that is still
			// playing is not reported.
			if (audioSourceList[i].clip == clip) {
				return audioSourceList[i].isPlaying;
			}
		}
		return false;
	}//end isPlayAudioSourceBase

	/// <summary>
	/// 該当のエフェクトがPlayingかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is playing system sound the specified channel; otherwise, <c>false</c>.</returns>
	/// <param name="channel">Channel.</param>
	private bool isPlayingSystemSound(int channel)
	{
		if (channel < 0) {
			return false;
		}
		
		if (channel < this.systemAudioSources.Count) {
			AudioSource audioSource = this.systemAudioSources[channel];
			// A channel is just a pool slot, so it may by now be playing a different sound started
			// later.
			return audioSource.isPlaying;
		}
		return false;
	}	

	/// <summary>
	/// システム側に使われる効果音をストップ
	/// </summary>
	/// <param name="channel">The number of channels to play</param>
	private bool stopSystemSound(int channel)
	{
		
		if (channel < 0) {
			return false;
		}
		
		if (channel < this.systemAudioSources.Count) {
			AudioSource audioSource = this.systemAudioSources[channel];
			
			audioSource.Stop();
			return true;
		}
		return false;
	}//end stopSystemSound

	/// <summary>
	/// 該当のチャンネルを停止
	/// </summary>
	/// <returns>The voice.</returns>
	/// <param name="channel">Channel.</param>
	private bool stopVoice(int channel) {
		
		if (channel < 0) {
			return false;
		}
		
		if (channel < this.voiceAudioSources.Count) {
			AudioSource audioSource = this.voiceAudioSources[channel];
			
			audioSource.Stop();
			return true;
		}
		return false;
	}//end stopVoice

	/// <summary>
	/// すべての音声をストップ
	/// </summary>
	private void stopAllVoice()
	{
		for (int i = 0; i < this.voiceAudioSources.Count; i++) {
				this.stopVoice(i);
		}
	}//end stopAllVoice
	
	/// <summary>
	/// Gets the type of the music audio clip.
	/// </summary>
	/// <returns>The music audio clip.</returns>
	/// <param name="id">Identifier.</param>
	public static AudioClip GetMusicAudioClip(int id)
	{
		AudioClip[] musics = AudioManager.Instance.musics;
		AudioClip clip = null;
		
		// A negative id is not rejected here and will throw; the voice lookup below does check for
		// it.
		if (musics != null && id < musics.Length)
		{
			// An id inside a gap left between registered bundles returns a null clip.
			clip = musics[id];
		}
		
		return clip;
	}
	
	/// <summary>
	/// Gets the system sound audio clip.
	/// </summary>
	/// <returns>The sound audio clip.</returns>
	/// <param name="id">Identifier.</param>
	public static AudioClip GetSoundAudioClip(int id) 
	{
		AudioClip[] sounds = AudioManager.Instance.sounds;
		AudioClip clip = null;

		if (sounds != null && id < sounds.Length)
		{
			clip = sounds[id];
		}

		return clip;

	}//end GetSoundAudioClip

	/// <summary>
	/// Gets the voice audio clip.
	/// </summary>
	/// <returns>The voice audio clip.</returns>
	/// <param name="id">Identifier.</param>
	public static AudioClip GetVoiceAudioClip(int id) 
	{
		List<AudioClip> voiceList = AudioManager.Instance.voiceList;
		AudioClip clip = null;
		
		if (voiceList != null && id >= 0 && id < voiceList.Count)
		{
			clip = voiceList[id];
		}
		
		return clip;
		
	}//end GetVoiceAudioClip

	/// <summary>
	/// Gets the identifier.
	/// </summary>
	/// <returns>The identifier.</returns>
	/// <param name="soundName">Sound name.</param>
	public static int GetVoiceId( string soundName ) 
	{
		List<AudioClip> voiceList  = AudioManager.Instance.voiceList;
		
		if(voiceList == null){
			return -1;
		}
		
		for(int i = 0 ; i < voiceList.Count; i++){
			if(voiceList[i] == null) continue;
			
			// Names are matched by exact equality and the first match wins, so duplicate clip
			// names resolve to the lowest index.
			if(voiceList[i].name == soundName){
				return i;
			}
		}
		return -1;
		
	}//end GetVoiceId


	private void Awake() {
		base.cacheAudioSource();

		AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();
		this.systemAudioSources = new List<AudioSource>();
		this.voiceAudioSources = new List<AudioSource>();
		// The loop starts at 1, so the first AudioSource found, presumably the one cached for BGM,
		// is never added to a pool.
		for (int i = 1; i < audioSources.Length; i++)
		{
			// A source with no mixer group assigned throws here.
			if (audioSources[i].outputAudioMixerGroup.name == SoundGroupName)
			{
				this.systemAudioSources.Add(audioSources[i]);
			}
			if (audioSources[i].outputAudioMixerGroup.name == VoiceGroupName)
			{
				this.voiceAudioSources.Add(audioSources[i]);
			}
		}
	}//end Awake
	
	/// <summary>
	/// Initializes the built in audio assets.
	/// </summary>
	/// <returns>The built in audio assets.</returns>
	public IEnumerator InitializeBuiltInAudioAssets() 
	{
		bool isBuiltIn= true;
		if(this.BuiltInMusicAssets != null){
			foreach (string assets in this.BuiltInMusicAssets) {
				GameObject obj = ResourceManager.LoadSoundAsset(assets, isBuiltIn);
				AudioClipAssets audio = obj.GetComponent<AudioClipAssets>();
				this.RegisterMusics(audio);
				yield return null;
			}
		}
		if (this.BuiltInSoundAssets != null) {
			foreach (string assets in this.BuiltInSoundAssets) {
				GameObject obj = ResourceManager.LoadSoundAsset(assets, isBuiltIn);
				AudioClipAssets audio = obj.GetComponent<AudioClipAssets>();
				this.RegisterSounds(audio);
				yield return null;
			}
		}
		if(this.BuiltInVoiceAssets != null){
			// Built-in voices are loaded only while the list is empty, so running this again does
			// not add duplicates.
			if (voiceList == null || voiceList.Count <= 0) {
				foreach (string assets in this.BuiltInVoiceAssets) {
					GameObject obj = ResourceManager.LoadSoundAsset(assets, isBuiltIn);
					AudioClipAssets audio = obj.GetComponent<AudioClipAssets>();
					this.RegisterVoices(audio);
					yield return null;
				}
			}
		}
	}//end InitializeBuiltInAudioAssets

	
	/// <summary>
	/// Initializes the audio assets.
	/// </summary>
	/// <returns>The audio assets.</returns>
	public IEnumerator InitializeAudioAssets() 
	{
		bool isBuiltIn= false;
		if(this.MusicAssets != null){
			foreach (string assets in this.MusicAssets) {
				GameObject obj = ResourceManager.LoadSoundAsset(assets, isBuiltIn);
				AudioClipAssets audio = obj.GetComponent<AudioClipAssets>();
				this.RegisterMusics(audio);
				yield return null;
			}
		}
		if (this.SoundAssets != null) {
			foreach (string assets in this.SoundAssets) {
				GameObject obj = ResourceManager.LoadSoundAsset(assets, isBuiltIn);
				AudioClipAssets audio = obj.GetComponent<AudioClipAssets>();
				this.RegisterSounds(audio);
				yield return null;
			}
		}
		if(this.VoiceAssets != null){
			foreach (string assets in this.VoiceAssets) {
				GameObject obj = ResourceManager.LoadSoundAsset(assets, isBuiltIn);
				AudioClipAssets audio = obj.GetComponent<AudioClipAssets>();
				this.RegisterVoices(audio);
				yield return null;
			}
		}
	}//end InitializeAudioAssets

	/// <summary>
	/// Registers the musics.
	/// </summary>
	/// <param name="assets">Assets.</param>
	public void RegisterMusics(AudioClipAssets assets) {
		this.RegisterAudioClips(ref this.musics, assets);
	}//end RegisterMusics

	/// <summary>
	/// Registers the sounds.
	/// </summary>
	/// <param name="assets">Assets.</param>
	public void RegisterSounds(AudioClipAssets assets) {
		this.RegisterAudioClips(ref this.sounds, assets);
	}//end RegisterSounds

	/// <summary>
	/// Registers the voices.
	/// </summary>
	/// <param name="assets">Assets.</param>
	public void RegisterVoices(AudioClipAssets assets) {
		// Voices are appended in load order, so a voice id depends on which bundles were
		// registered before it.
		if ( voiceList == null) {
			voiceList = new List<AudioClip>();
		}
		
		for (int i = 0; i < assets.Count; i++) {
			if (assets.Assets[i] == null) continue;
			
			voiceList.Add( assets.Assets[i] );
		}
	}//end RegisterVoices

	
	/// <summary>
	/// Voices list cleanup.
	/// </summary>
	public void ResetVoices(){
		if(voiceList != null){
			voiceList.Clear();
		}
		
	}//end ResetVoices

	/// <summary>
	/// Registers the audio clips.
	/// </summary>
	/// <param name="clips">Clips.</param>
	/// <param name="assets">Assets.</param>
	public void RegisterAudioClips(ref AudioClip[] clips, AudioClipAssets assets) 
	{
		// For example, Index 10 with Count 5 grows the array to at least 15 and fills slots 10 to
		// 14; it never shrinks.
		int newSize = assets.Index + assets.Count;
		
		if (clips == null) {
			clips = new AudioClip[newSize];
		}
		else if (clips.Length < newSize) {
			System.Array.Resize<AudioClip>(ref clips, newSize);
		}
		
		for (int i = 0; i < assets.Count; i++) {
			int no = assets.Index + i;
			clips[no] = assets.Assets[i];
		}
	}//end RegisterAudioClips
	
	/// <summary>
	/// 直線補間を修正してデシベルに変換する
	/// </summary>
	/// <returns>The to db.</returns>
	/// <param name="linear">Linear.</param>
	private static float linearToDb(float linear) {
		// A linear value of 0 gives negative infinity and 1 gives 0 dB; the clamp limits the range
		// to the mixer's -80 to 20 dB.
		float dB = Mathf.Log10(linear) * 20.0f;
		dB = Mathf.Clamp(dB, -80.0f, 20.0f);
		return  dB;
	}//end linearToDB
	

	/// <summary>
	/// 音量の更新
	/// </summary>
	/// <param name="paramName">AudioMixer側に定義してあるパラメータ名</param>
	/// <param name="newVolume">新しい音量</param>
	/// <param name="oldVolume">古い音量</param>
	private void updateVolume(string paramName, float newVolume , ref float oldVolume) {

		if (oldVolume != newVolume) {
			AudioMixier.SetFloat(paramName, linearToDb(newVolume) );
			oldVolume = newVolume;
		}
	}//end updateVolume
	
	private void Update() {
		
		//更新処理＊ボリュームの再確認
		updateVolume(this.MasterVolumeParamName, this.masterVolume, ref this.lastMasterVolume );
		updateVolume(this.MusicVolumeParamName, this.musicVolume, ref this.lastMusicVolume );
		updateVolume(this.SoundVolumeParamName, this.soundVolume, ref this.lastSoundVolume );
		updateVolume(this.VoiceVolumeParamName, this.voiceVolume, ref this.lastVoiceVolume );
		
		// The source is cached again every frame, so a replaced AudioSource component is picked
		// up.
		base.cacheAudioSource();
		
		// BGM
		if (this.bgmFadeRate < 1.0f) {
			bool finishFade = false;
			
			if (this.bgmFadeTime > 0.0f) {
				// For example, a 2-second fade at 60 fps adds about 0.0083 each frame and finishes
				// after roughly 120 frames.
				this.bgmFadeRate	+= Time.deltaTime / this.bgmFadeTime;
			} else {
				this.bgmFadeRate = 1.0f;
			}
			
			if (1.0f <= this.bgmFadeRate) {
				this.bgmFadeRate	= 1.0f;
				finishFade			= true;
			}
			
			this.bgmVolume		= Mathf.Lerp(this.bgmVolumeFrom, this.bgmVolumeTo, this.bgmFadeRate);
			
			if (finishFade) {
				this.bgmFadeTime = 0.0f;
				// This snaps to the exact target so no Lerp rounding error is left over.
				this.bgmVolume = this.bgmVolumeFrom = this.bgmVolumeTo;
				
				if (this.isBgmFadingOut) {
					this.BgmId				= -1;
					this.isBgmFadingOut		= false;
					
					if (0 <= this.reqBgmId) {
						// A queued change begins here with its own fade-in, right after the
						// fade-out has finished.
						this.playBgm(this.reqBgmId, this.reqFadeTime);
					}
				}
			}
		}
		
		// Any change of id stops the current track first, so the same track is never left running
		// under a new id.
		if (BgmId != internalBgmId) {
			TraceLog();
			
			if (AudioSource != null) {
				AudioSource.Stop();
			}
			internalBgmId = -1;
		}
		
		if(BgmId != internalBgmId){
			AudioClip targetStream = GetMusicAudioClip(BgmId);
			
			if ( targetStream != null) {
				// 次の曲を流す
				internalBgmId = BgmId;
				if (AudioSource != null)
				{
					AudioSource.clip = targetStream;
					AudioSource.loop = true;
					AudioSource.Play();
				}
				TraceLog();
				
			} else {
				// An id with no clip loaded is reset to -1, which drops the request instead of
				// retrying it every frame.
				TraceLog();
				
				BgmId = -1;
				internalBgmId = -1;
				
			}
		}
		
		if (AudioSource != null) {
			// The fade volume is applied every frame on top of the mixer's music group volume.
			AudioSource.volume = bgmVolume;
		}
		
	}//end Update
	
}
