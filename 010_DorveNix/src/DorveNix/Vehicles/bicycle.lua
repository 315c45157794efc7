-- Bicycle: roads, tracks and cycleways at 15 km/h (cycleways 18); one-way streets are kept.
name = "bicycle"

profile_whitelist = { "highway", "oneway", "junction", "access", "bicycle" }
meta_whitelist = { "name" }

speeds = {
  trunk = 15, trunk_link = 15, primary = 15, primary_link = 15, secondary = 15, secondary_link = 15,
  tertiary = 15, tertiary_link = 15, unclassified = 15, residential = 15, living_street = 10,
  service = 15, road = 15, track = 12, path = 10, cycleway = 18, footway = 8, pedestrian = 8
}

function factor_and_speed(attributes, result)
  result.speed = 0
  result.direction = 0
  local speed = speeds[attributes.highway]
  if speed == nil then return end
  local access = attributes.bicycle or attributes.access
  if access == "no" or access == "private" then return end
  result.speed = speed
  if attributes.oneway == "yes" or attributes.oneway == "1" or attributes.junction == "roundabout" then
    result.direction = 1
  elseif attributes.oneway == "-1" then
    result.direction = 2
  end
end
