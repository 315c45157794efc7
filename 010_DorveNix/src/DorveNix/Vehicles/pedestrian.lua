-- Pedestrian: every road and path a person may walk, at 5 km/h (steps 3), in both directions.
name = "pedestrian"

profile_whitelist = { "highway", "access", "foot" }
meta_whitelist = { "name" }

speeds = {
  primary = 5, primary_link = 5, secondary = 5, secondary_link = 5, tertiary = 5, tertiary_link = 5,
  unclassified = 5, residential = 5, living_street = 5, service = 5, road = 5, track = 5,
  path = 5, footway = 5, pedestrian = 5, steps = 3, cycleway = 5, bridleway = 5
}

function factor_and_speed(attributes, result)
  result.speed = 0
  result.direction = 0
  local speed = speeds[attributes.highway]
  if speed == nil then return end
  local access = attributes.foot or attributes.access
  if access == "no" or access == "private" then return end
  result.speed = speed
end
