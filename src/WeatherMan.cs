/*
 * Switches the scene's weather by fading light, fog and ambient colour toward a Weather preset,
 * swapping the skybox and particles, and changing the window sound. The chosen weather is kept in
 * StateHolder under "Weather", so SetWeather reads the previous preset from there before storing
 * the new one. Awake must run before Start or SetWeather, because both index the weathers array it
 * builds. With ExecuteInEditMode, OnDrawGizmos reapplies currentWeather in the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WeatherMan : MonoBehaviour 
{
	public enum  WeatherTypes {clear, fog, rainy, windy, stormy, thunder, daytime, snowy, sunset};   //a list of weathers, change this if you change the list in the WeatherMan
	public WeatherTypes currentWeather;
	public bool overrideWeatherState = false;
	public float thunderDistance;
		
	[System.Serializable]
	public class Weather{
		public Color ambientColor;
		public Color directionalColor;
		public float fogAmount;
		public Color fogColor;
		public Material skybox;
		public AudioClip windowSound;
		public Color seaColor;

		public ParticleEmitter particles;
		public float windStrength;
		public float windRandomStrength;
		
		
	}
	
	
	//weathers
	public Weather clear;
	public Weather fog;
	public Weather rainy;
	public Weather windy;
	public Weather stormy;	
	public Weather thunder;
	public Weather daytime;
	public Weather snowy;
	public Weather sunset;
	//add new weathers here

    [HideInInspector]
    public Weather[] weathers;

	
	Light dirLight;
	bool readyToSwitchSkybox = false;
	
	Skybox skybox;
	WaterSimple sea;

	Weather oldWeather;

    [HideInInspector]
    public List<AudioSource> audios;

    void Awake()
    {
        Helper.COMPONENTS_Weatherman = this;

        // The order here must match WeatherTypes, because enum values are cast to indices into
        // this array.
        weathers = new Weather[] { clear, fog, rainy, windy, stormy, thunder, daytime, snowy, sunset };
    }

	// Use this for initialization
	void Start () 
	{
		sea = (WaterSimple)FindObjectOfType(typeof(WaterSimple));
		skybox = (Skybox)FindObjectOfType(typeof(Skybox));
		
		// When set, the weather chosen in the inspector replaces the stored one before it is
		// applied.
		if(overrideWeatherState) 
		{
			Helper.COMPONENTS_StateHolder.SetValue("Weather", (byte)currentWeather);
		}
		 
		dirLight = GetComponentInChildren<Light>();
			
		SetWeather((WeatherTypes)Helper.COMPONENTS_StateHolder.GetValue("Weather"));
	}
	
	void OnDrawGizmos()
	{ 
		Gizmos.DrawIcon(transform.position, "manager");
		SetWeather(currentWeather);		
	}
	
	public void SetWeather(WeatherTypes type)
	{ 		
		// Read before the store is updated, so ChangeWeather can disable the previous preset's
		// particles.
		oldWeather = weathers[Helper.COMPONENTS_StateHolder.GetValue("Weather")];
	 	Helper.COMPONENTS_StateHolder.SetValue("Weather", (byte)type);
		currentWeather = (WeatherTypes)Helper.COMPONENTS_StateHolder.GetValue("Weather");
		// StopCoroutine with a name stops only coroutines started by name, which is why
		// ChangeWeather is also started with a string.
		StopCoroutine("ChangeWeather");
		
		StartCoroutine("ChangeWeather", weathers[(int)currentWeather]);
		
		currentWeather = (WeatherTypes)Helper.COMPONENTS_StateHolder.GetValue("Weather");
		// The skybox change waits until the next Update.
		readyToSwitchSkybox = true;
	}
	
	void Update()
	{
		if(readyToSwitchSkybox) 
		{ 
			skybox.material = weathers[(int)currentWeather].skybox;
			readyToSwitchSkybox = false;
		}
	}

	public IEnumerator ChangeWeather(Weather weather)
	{
		if(oldWeather.particles != null) 
		{ 	
			oldWeather.particles.enabled = false;	
		}

		foreach(AudioSource a in audios) {
			a.clip = weather.windowSound;
			a.Play();
		}

		// Each frame moves every value by a deltaTime fraction of the remaining gap, about a
		// sixtieth at 60 fps, until the light colour reaches the target; after that, all values
		// are set exactly.
		while(dirLight.color != weather.directionalColor)
		{	
			dirLight.color = Color.Lerp(dirLight.color, weather.directionalColor, Time.deltaTime);
			RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, weather.fogAmount, Time.deltaTime);
			RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, weather.fogColor, Time.deltaTime);			
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, weather.ambientColor, Time.deltaTime);
			yield return 0;
		}	
		
		// The new particles are enabled only after the fade has finished.
		if(weather.particles != null) 
		{ 
			weather.particles.enabled = true;
		}
		
		dirLight.color = weather.directionalColor;
		RenderSettings.fogDensity = weather.fogAmount;
		RenderSettings.fogColor = weather.fogColor;
		RenderSettings.ambientLight = weather.ambientColor;
	}
}
