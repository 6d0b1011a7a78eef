using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Owns the slots. Each galaxy is its checkpoint (planet index 0) followed by its configured
/// planets; slots go upward, alternately left and right. A few slots are kept ahead and passed
/// ones are destroyed.
/// </summary>
public class MapController : MonoBehaviour
{
    public event Action PlanetReached = () => { };

    [SerializeField] private Slot _slotPrefab;
    [SerializeField] private OrbitPath _shieldPath;
    [SerializeField] private float _slotDistance = 3f;
    [SerializeField] private float _slotOffsetX = 1f;
    [SerializeField] private int _slotsAhead = 4;

    private readonly List<Slot> _slots = new List<Slot>();
    private int _currentIndex;
    private int _slotCount;
    private int _galaxyIndex;
    private int _planetIndex = -1;
    private int _shieldsInGalaxy;
    private int _planetsWithoutShield;

    public Slot CurrentSlot => _slots[_currentIndex];
    public Slot NextSlot => _slots[_currentIndex + 1];
    public int CurrentGalaxyPlanetCount => GalaxiesConfig.Ref.GetConfig(CurrentSlot.GalaxyIndex).PlanetCount;

    /// <summary>
    /// Advances to the next slot, adds one ahead and destroys those passed, keeping one behind.
    /// </summary>
    public void MoveSlots()
    {
        _currentIndex++;
        AddSlot();
        while (_currentIndex > 1)
        {
            Destroy(_slots[0].gameObject);
            _slots.RemoveAt(0);
            _currentIndex--;
        }
        PlanetReached();
    }

    private void Awake()
    {
        // The first slots exist before any Start, since the player, camera and UI read them there.
        for (var i = 0; i <= _slotsAhead; i++)
        {
            AddSlot();
        }
    }

    private void Start()
    {
        GameController.Ref.GameContinued += OnGameContinued;
    }

    private void OnGameContinued()
    {
        for (var i = _currentIndex + 1; i < _slots.Count; i++)
        {
            _slots[i].RespawnAll();
        }
    }

    private void AddSlot()
    {
        if (++_planetIndex > GalaxiesConfig.Ref.GetConfig(_galaxyIndex).PlanetCount)
        {
            _planetIndex = 0;
            _galaxyIndex++;
            _shieldsInGalaxy = 0;
        }

        var slot = Instantiate(_slotPrefab, transform);
        slot.GalaxyIndex = _galaxyIndex;
        slot.PlanetIndex = _planetIndex;
        // Even slots lie on the left, so the next one lies to the right.
        var isLeft = _slotCount % 2 == 0;
        slot.NextPlanetSign = isLeft;
        slot.transform.position = new Vector3(isLeft ? -_slotOffsetX : _slotOffsetX, _slotCount * _slotDistance);
        _slotCount++;

        if (!slot.IsCheckpoint)
        {
            slot.CreateOrbit(GetOrbitPath(slot));
            if (ShouldSpawnShield())
            {
                slot.CreateOrbit(_shieldPath);
            }
        }
        _slots.Add(slot);
    }

    /// <summary>
    /// The galaxy's folder, plus the earlier galaxies' folders when IncludeEarlier; in order with
    /// IsFixedOrder, else at random.
    /// </summary>
    private OrbitPath GetOrbitPath(Slot slot)
    {
        var config = GalaxiesConfig.Ref;
        var setting = config.GetConfig(slot.GalaxyIndex);
        var folders = new List<string> { setting.CustomFolder };
        if (setting.IncludeEarlier)
        {
            for (var i = 0; i < slot.GalaxyIndex; i++)
            {
                folders.Add(config.GetConfig(i).CustomFolder);
            }
        }
        var paths = folders.Distinct().SelectMany(Resources.LoadAll<OrbitPath>).Distinct().ToArray();
        return setting.IsFixedOrder ? paths[(slot.PlanetIndex - 1) % paths.Length] : paths.GetRandomElement();
    }

    /// <summary>
    /// At most MaxShieldsPerGalaxy a galaxy; none before MinPlanetsWithoutShield planets without
    /// one, then by ShieldChance, and surely once MaxPlanetsWithoutShield planets had none.
    /// </summary>
    private bool ShouldSpawnShield()
    {
        var config = ShieldConfig.Ref;
        var spawn = _shieldsInGalaxy < config.MaxShieldsPerGalaxy
                    && _planetsWithoutShield >= config.MinPlanetsWithoutShield
                    && (_planetsWithoutShield >= config.MaxPlanetsWithoutShield || UnityEngine.Random.value < config.ShieldChance);
        if (spawn)
        {
            _shieldsInGalaxy++;
            _planetsWithoutShield = 0;
        }
        else
        {
            _planetsWithoutShield++;
        }
        return spawn;
    }
}
